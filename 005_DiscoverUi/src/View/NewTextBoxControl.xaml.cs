/*
 * A user control that exposes four string dependency properties and reflects keyboard window
 * messages in its inner text. On Loaded it hides its text block and subscribes through the default
 * MvvmLight messenger, and on Unloaded it unsubscribes. While the keyboard is open, each message
 * shows the typed entry. When the keyboard is closed, the message clears that text and hides the
 * block.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Discover.Ui.Model;

namespace Discover.Ui.View
{
    /// <summary>
    /// Interaction logic for NewTextBoxControl.xaml
    /// </summary>
    public partial class NewTextBoxControl : UserControl
    {
        /// <summary>
        /// These are registered without metadata, so each property defaults to null and has no
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty TextBoxCustomTagProperty = DependencyProperty.Register("TextBoxCustomTag", typeof(string), typeof(NewTextBoxControl));
        public static readonly DependencyProperty TextBoxInputScopeProperty = DependencyProperty.Register("TextBoxInputScope", typeof(string), typeof(NewTextBoxControl));
        public static readonly DependencyProperty TextBoxTextProperty = DependencyProperty.Register("TextBoxText", typeof(string), typeof(NewTextBoxControl));

        public static readonly DependencyProperty TextBlockCustomTagProperty = DependencyProperty.Register("TextBlockCustomTag", typeof(string), typeof(NewTextBoxControl));

        private TextBlock TextBlock { get; set; }

        private TextBox TextBox { get; set; }

        public NewTextBoxControl()
        {
            InitializeComponent();
            // Caches the named XAML elements, which exist only after InitializeComponent has run.
            this.TextBlock = this.TextBlockCustom;
            this.TextBox = this.TextBoxCustom;
        }

        public string TextBoxCustomTag
        {
            get { return (string)GetValue(TextBoxCustomTagProperty); }
            set { SetValue(TextBoxCustomTagProperty, value); }
        }
        public string TextBoxInputScope
        {
            get { return (string)this.GetValue(TextBoxInputScopeProperty); }
            set { SetValue(TextBoxInputScopeProperty, value); }
        }
        public string TextBoxText
        {
            get { return (string)GetValue(TextBoxTextProperty); }
            set { SetValue(TextBoxTextProperty, value); }
        }

        public string TextBlockCustomTag
        {
            get { return (string)GetValue(TextBlockCustomTagProperty); }
            set { SetValue(TextBlockCustomTagProperty, value); }
        }

        private void KeyboardMessage(NotificationMessage<KeyboardWindowMessage> m)
        {
            if (m.Content.isKeyboardOpen == true)
            {
                if (m.Content.AllUserEntry != "")
                {
                    // Shows the entry up to NextIndex; for example, "hello" with NextIndex 3 gives
                    // "hel".
                    this.TextPart.Text = m.Content.AllUserEntry.Substring(0, m.Content.NextIndex);
                }
                else
                {
                    this.TextPart.Text = m.Content.AllUserEntry;
                }
                // The block is left as it is only when its Tag equals the message's TextBoxName
                // with "1" appended, e.g. Tag "Weight1" for box "Weight"; otherwise it is hidden.
                if (m.Content.TextBoxName + "1" != this.TextBlock.Tag.ToString())
                {
                    this.TextBlock.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                this.TextPart.Text = string.Empty;
                this.TextBlock.Visibility = Visibility.Hidden;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.TextBlock.Visibility = Visibility.Hidden;
            // Removing any earlier subscription first keeps a single handler even if Loaded fires
            // more than once.
            Messenger.Default.Unregister<NotificationMessage<KeyboardWindowMessage>>(this, this.KeyboardMessage);
            // The false argument tells the messenger not to keep this control alive through the
            // registration.
            Messenger.Default.Register<NotificationMessage<KeyboardWindowMessage>>(this, this.KeyboardMessage, false);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops every subscription this control holds for this message type, so an unloaded
            // instance stops reacting.
            Messenger.Default.Unregister<NotificationMessage<KeyboardWindowMessage>>(this);
        }
    }
}

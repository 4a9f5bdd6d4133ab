/*
 * Handles letter case for an on-screen keyboard, with a shift key that toggles letter keys between
 * cases and turns into a caps lock when held. Touching shift flips every single-character letter
 * key and starts a one-second timer. Holding it for three ticks sets KeepUppercase, and releasing
 * earlier stops the count. KeyboardWindowMessage notifications then keep letters uppercase only
 * while the lock is set, and otherwise return them to lowercase. BtnList is built from InnerGrid's
 * children the first time it is needed.
 */
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Text.RegularExpressions;
using GalaSoft.MvvmLight.Messaging;
using Discover.Ui.Model;

namespace Discover.Ui.View
{
    public partial class KeyboardControl : UserControl
    {
        /// <summary>
        /// Seconds left before a held shift becomes caps lock. Each timer tick lowers it by one,
        /// and every shift touch resets it to 3.
        /// </summary>
        private int timeinterval;
        public int Timeinterval
        {
            get { return timeinterval; }
            set { timeinterval = value; }
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a worker thread, which is why MakeUpperCase
        /// updates buttons through Dispatcher.Invoke.
        /// </summary>
        private Timer timer;
        private Regex upperCaseRegex = new Regex("[A-Z]");
        private Regex lowerCaseRegex = new Regex("[a-z]");
        private Regex letterRegex = new Regex("[a-zA-Z]");
        /// <summary>
        /// True while caps lock is on; it decides whether a typed letter keeps the keys uppercase
        /// or returns them to lowercase.
        /// </summary>
        private bool KeepUppercase;
        /// <summary>
        /// Null until first needed; GetAllButtons then fills it from InnerGrid's children.
        /// </summary>
        private List<Button> BtnList;
        public KeyboardControl()
        {
            InitializeComponent();
            timer = new Timer(1000);
            timer.Elapsed += Timer_Elapsed;
            Timeinterval = 2;
            KeepUppercase = false;
        }

        private void Unloadded(object sender, RoutedEventArgs e)
        {
            // Removes the registration made in Loadded, so an unloaded control no longer reacts to
            // keyboard messages.
            Messenger.Default.Unregister<NotificationMessage<KeyboardWindowMessage>>(this, KeyboardMessage);
        }

        private void Loadded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<NotificationMessage<KeyboardWindowMessage>>(this, KeyboardMessage);

        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Counts down from the 3 set on touch: ticks at 1s, 2s and 3s give 2, 1 and 0, so
            // holding shift for three seconds locks uppercase.
            timeinterval -= 1;
            if (timeinterval == 0)
            {
                timer.Stop();
                KeepUppercase = true;
                MakeUpperCase();
            }
        }

        private void KeyboardMessage(NotificationMessage<KeyboardWindowMessage> m)
        {
            if (BtnList==null)
            {
                GetAllButtons();
            }
            // A typed letter ends a one-shot shift: without caps lock the keys go back to
            // lowercase. Empty or non-letter entries leave the case as it is.
            if (!string.IsNullOrEmpty(m.Content.LetterEntry) && letterRegex.Match(m.Content.LetterEntry).Success)
            {
                if (KeepUppercase)
                {
                    MakeUpperCase();
                }
                else if (!KeepUppercase)
                {
                    MakeLowerCase();
                }
            }
            // Closing the keyboard resets to lowercase even when caps lock was kept above.
            if (!m.Content.isKeyboardOpen)
            {
                MakeLowerCase();
            }
        }

        private void GetAllButtons()
        {
            List<Button> buttons = new List<Button>();
            // The as cast turns non-Button children into null entries, and every loop over BtnList
            // skips nulls.
            foreach (UIElement element in InnerGrid.Children)
            {
                buttons.Add(element as Button);
            }
            BtnList = buttons;
        }

        private void UpperCaseButton_TouchDown(object sender, EventArgs e)
        {
            timeinterval = 3;
            timer.Start();
            UpperCaseButton.Background = new SolidColorBrush(Colors.LightGray);
            UpperCaseButton2.Background = new SolidColorBrush(Colors.LightGray);
            if (sender is Button)
            {
                if (BtnList == null)
                {
                    GetAllButtons();
                }
                foreach (Button btn in BtnList)
                {
                    // Only keys showing exactly one character are considered; digits and symbols
                    // pass this test but match neither regex, so they stay unchanged.
                    if (btn != null && btn.Content?.ToString().Length == 1)
                    {
                        // An uppercase key means shift is already active, so this touch turns it
                        // off: keys go lowercase and caps lock is cleared.
                        if (upperCaseRegex.Match(btn.Content.ToString()).Success)
                        {
                            UpperCaseButton.Background = new SolidColorBrush(Colors.Black);
                            UpperCaseButton2.Background = new SolidColorBrush(Colors.Black);
                            UpperCaseButton.Foreground = new SolidColorBrush(Colors.White);
                            UpperCaseButton2.Foreground = new SolidColorBrush(Colors.White);
                            KeepUppercase = false;
                            UpperCaseButton.Content = "🠭"; // Unicode character for the shift button
                            UpperCaseButton2.Content = "🠭"; // Unicode character for the shift button
                            btn.Content = btn.Content.ToString().ToLower();
                        }
                        else if (lowerCaseRegex.Match(btn.Content.ToString()).Success)
                        {
                            UpperCaseButton.Background = new SolidColorBrush(Colors.Gray);
                            UpperCaseButton2.Background = new SolidColorBrush(Colors.Gray);
                            UpperCaseButton.Foreground = new SolidColorBrush(Colors.Black);
                            UpperCaseButton2.Foreground = new SolidColorBrush(Colors.Black);
                            btn.Content = btn.Content.ToString().ToUpper();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releasing before the countdown reaches zero stops it, so a short tap only toggles the
        /// case.
        /// </summary>
        private void UpperCaseButton_TouchLeave(object sender, EventArgs e)
        {
            timer.Stop();
        }

        private void MakeUpperCase()
        {
            foreach (var btn in BtnList)
            {
                if (btn != null)
                {
                    // When called from Timer_Elapsed this runs on the timer's thread, so each
                    // button change is sent to the UI thread.
                    Dispatcher.Invoke(() =>
                    {
                        if (btn.Content?.ToString().Length == 1)
                        {
                            btn.Content = btn.Content.ToString().ToUpper();
                            // Only the locked state shows the caps-lock glyph with a gray
                            // background; otherwise the shift styling set on touch remains.
                            if (KeepUppercase)
                            {
                                UpperCaseButton.Content = "\u21EA";
                                UpperCaseButton2.Content = "\u21EA";
                                UpperCaseButton.Background = new SolidColorBrush(Colors.Gray);
                                UpperCaseButton2.Background = new SolidColorBrush(Colors.Gray);
                            }
                        }
                    });
                }
            }
        }

        private void MakeLowerCase()
        {
            Dispatcher.Invoke(() =>
            {
                foreach (var btn in BtnList)
                {
                    if (btn != null && btn.Content?.ToString().Length == 1)
                    {
                        btn.Content = btn.Content.ToString().ToLower();
                        // Copies LetterButton's colours so the shift keys look like ordinary keys
                        // again, alongside the plain shift glyph.
                        UpperCaseButton.Background = LetterButton.Background;
                        UpperCaseButton2.Background = LetterButton.Background;
                        UpperCaseButton.Foreground = LetterButton.Foreground;
                        UpperCaseButton2.Foreground = LetterButton.Foreground;
                        UpperCaseButton.Content = "🠭";
                        UpperCaseButton2.Content = "🠭";
                        KeepUppercase = false;
                    }
                }
            });

        }
    }
}

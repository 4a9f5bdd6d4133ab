using System.Windows;
using System.Windows.Controls;

namespace Discover.Ui.View
{
    /// <summary>
    /// Shows an element that a view model keeps (a control, panel or grid it built) in a
    /// ContentControl only while that ContentControl is loaded: ViewContent.Content="{Binding X}".
    /// The view model keeps one element while its views are made anew, and an element can have
    /// one parent at a time, so the view that leaves lets go of it before the next one shows it.
    /// </summary>
    public static class ViewContent
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.RegisterAttached("Content", typeof(object), typeof(ViewContent), new PropertyMetadata(null, OnContentChanged));

        public static object GetContent(DependencyObject host) => host.GetValue(ContentProperty);
        public static void SetContent(DependencyObject host, object value) => host.SetValue(ContentProperty, value);

        private static void OnContentChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var host = (ContentControl)element;
            if (e.OldValue == null)
            {
                host.Loaded += (sender, args) => host.Content = GetContent(host);
                host.Unloaded += (sender, args) => host.Content = null;
            }
            if (host.IsLoaded)
            {
                host.Content = e.NewValue;
            }
        }
    }
}

using System.Windows;
using System.Windows.Input;

namespace Discover.Ui.View
{
    /// <summary>
    /// Runs a bound view model command when a view raises the matching event, in place of a
    /// behaviours package: ViewCommands.Loaded="{Binding ViewLoadedCommand}" on a view runs that
    /// command each time the view is loaded.
    /// </summary>
    public static class ViewCommands
    {
        public static readonly DependencyProperty LoadedProperty = Register("Loaded", FrameworkElement.LoadedEvent);
        public static readonly DependencyProperty UnloadedProperty = Register("Unloaded", FrameworkElement.UnloadedEvent);
        public static readonly DependencyProperty PreviewMouseDownProperty = Register("PreviewMouseDown", UIElement.PreviewMouseDownEvent);
        public static readonly DependencyProperty PreviewKeyDownProperty = Register("PreviewKeyDown", UIElement.PreviewKeyDownEvent);

        public static ICommand GetLoaded(DependencyObject element) => (ICommand)element.GetValue(LoadedProperty);
        public static void SetLoaded(DependencyObject element, ICommand value) => element.SetValue(LoadedProperty, value);
        public static ICommand GetUnloaded(DependencyObject element) => (ICommand)element.GetValue(UnloadedProperty);
        public static void SetUnloaded(DependencyObject element, ICommand value) => element.SetValue(UnloadedProperty, value);
        public static ICommand GetPreviewMouseDown(DependencyObject element) => (ICommand)element.GetValue(PreviewMouseDownProperty);
        public static void SetPreviewMouseDown(DependencyObject element, ICommand value) => element.SetValue(PreviewMouseDownProperty, value);
        public static ICommand GetPreviewKeyDown(DependencyObject element) => (ICommand)element.GetValue(PreviewKeyDownProperty);
        public static void SetPreviewKeyDown(DependencyObject element, ICommand value) => element.SetValue(PreviewKeyDownProperty, value);

        /// <summary>
        /// The handler is added once, when a command is first set; it runs whatever command the
        /// property holds when the event comes.
        /// </summary>
        private static DependencyProperty Register(string name, RoutedEvent routedEvent)
        {
            DependencyProperty property = null;
            property = DependencyProperty.RegisterAttached(name, typeof(ICommand), typeof(ViewCommands), new PropertyMetadata(null, (element, e) =>
            {
                if (e.OldValue == null)
                {
                    ((UIElement)element).AddHandler(routedEvent, new RoutedEventHandler((sender, args) => ((ICommand)element.GetValue(property))?.Execute(null)));
                }
            }));
            return property;
        }
    }
}

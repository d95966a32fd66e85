using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QueueDisplay.TranslationResources;

namespace QueueDisplay.View
{
    /// <summary>
    /// Shows its content above an OK button and a button that resets to the defaults. It is made in
    /// code alone, so it holds no XAML name scope of its own: ElementName bindings in its content
    /// find the names of the window that holds it.
    /// </summary>
    public class DialogBase : ContentControl
    {
        public event RoutedEventHandler OKClicked;
        public event RoutedEventHandler SecondaryClicked;

        public DialogBase()
        {
            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(DockPanel.DockProperty, Dock.Bottom);
            buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            buttons.SetValue(MarginProperty, new Thickness(10));
            buttons.AppendChild(CreateButton(Resource.resetDefault, 110, new Thickness(0, 0, 8, 0), false, (sender, e) => SecondaryClicked?.Invoke(this, e)));
            buttons.AppendChild(CreateButton(Resource.ok, 80, new Thickness(0), true, (sender, e) => OKClicked?.Invoke(this, e)));

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(buttons);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(ContentControl)) { VisualTree = panel };
        }

        private static FrameworkElementFactory CreateButton(string text, double minWidth, Thickness margin, bool isDefault, RoutedEventHandler click)
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentProperty, text);
            button.SetValue(MinWidthProperty, minWidth);
            button.SetValue(MarginProperty, margin);
            button.SetValue(Button.IsDefaultProperty, isDefault);
            button.AddHandler(ButtonBase.ClickEvent, click);
            return button;
        }
    }
}

/*
 * A GroupBox with an added IsChecked dependency property that defaults to false, so bindings,
 * styles and triggers can read and set a checked state on the group.
 */
using System.Windows;
using System.Windows.Controls;

namespace QueueDisplay.CustomControls
{
    public class CustomGroupbox : GroupBox
    {
        public static readonly DependencyProperty IsCheckedProperty =
      DependencyProperty.Register("IsChecked", typeof(bool), typeof(CustomGroupbox), new PropertyMetadata(false));

        public bool IsChecked
        {
            get { return (bool)this.GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }
}

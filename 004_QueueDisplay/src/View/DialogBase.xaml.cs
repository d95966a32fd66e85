using System.Windows;
using System.Windows.Controls;

namespace QueueDisplay.View
{
    /// <summary>
    /// Shows its content above an OK button and a button that resets to the defaults.
    /// </summary>
    public partial class DialogBase : ContentControl
    {
        public event RoutedEventHandler OKClicked;
        public event RoutedEventHandler SecondaryClicked;

        public DialogBase()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            OKClicked?.Invoke(this, e);
        }

        private void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            SecondaryClicked?.Invoke(this, e);
        }
    }
}

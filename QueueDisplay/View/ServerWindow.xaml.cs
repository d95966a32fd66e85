/*
 * Dialog that collects a server IP and POS ID, held as dependency properties so the XAML can bind
 * to them. OK closes it with a true result only when both are filled. The secondary button tests
 * the database connection, and a text input filter lets only digits through.
 */
using System.Windows;
using DatabaseHelper;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace QueueDisplay.View
{
    /// <summary>
    /// Interaction logic for ServerWindow.xaml
    /// </summary>
    public partial class ServerWindow : Window
    {
        public static readonly DependencyProperty ServerIPProperty =
            DependencyProperty.Register("ServerIP", typeof(string), typeof(ServerWindow), new PropertyMetadata(""));

        /// <summary>
        /// The "12" default shows only until the constructor overwrites it.
        /// </summary>
        public static readonly DependencyProperty PosIDProperty =
            DependencyProperty.Register("PosID", typeof(string), typeof(ServerWindow), new PropertyMetadata("12"));

        /// <summary>
        /// Callers may pass null, which replaces the defaults and later fails the OK check.
        /// </summary>
        public ServerWindow(string posID, string serverIp)
        {
            InitializeComponent();
            ServerIP = serverIp;
            PosID = posID;
        }

        /// <summary>
        /// Gets or sets the ip address of the server
        /// </summary>
        public string ServerIP
        {
            get { return (string)GetValue(ServerIPProperty); }
            set { SetValue(ServerIPProperty, value); }
        }

        /// <summary>
        /// Gets or sets the pos ID
        /// </summary>
        public string PosID
        {
            get { return (string)GetValue(PosIDProperty); }
            set { SetValue(PosIDProperty, value); }
        }

        private void DialogBase_OKClicked(object sender, RoutedEventArgs e)
        {
            // Whitespace-only values pass here; the caller's loop rejects them later by failing
            // the connection test.
            if (string.IsNullOrEmpty(ServerIP) || string.IsNullOrEmpty(PosID))
            {
                MessageBox.Show("Please fill the required data", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // In WPF, setting DialogResult closes a modal window and makes ShowDialog return true.
            DialogResult = true;
        }

        private void DialogBase_SecondaryClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only tests the connection; the ServerIP and PosID properties stay as they are.
                var testConnection = Database.CheckConnection(ServerIP, "POPSR", "sa", "<DB_PASSWORD>");
                if (testConnection)
                    MessageBox.Show("Connection OK", "Done", MessageBoxButton.OK, MessageBoxImage.Information);
                else
                    throw new System.Exception();
            }
            catch
            {
                MessageBox.Show("Connection Failed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var re = new Regex("[^0-9]+");
            // The pattern matches one or more non-digit characters, so "7" is accepted, while "a"
            // or "." sets Handled and the input is dropped.
            e.Handled = re.IsMatch(e.Text);
        }
    }
}

/*
 * Lets the user edit the queue display's options in a dialog. The constructor copies each stored
 * value from Settings.Default into a property of the window, the XAML binds to those properties,
 * and two hosted Windows Forms controls supply the removal time and the re-insert interval through
 * their Loaded and ValueChanged handlers. The OK handler writes every property back, asks the main
 * window to apply them and saves only if that succeeds. The secondary handler instead resets
 * everything to defaults and deletes the server configuration. A language change is detected
 * against the value captured at construction and applied by restarting the process.
 */
using QueueDisplay.Helpers;
using QueueDisplay.Model;
using QueueDisplay.Properties;
using QueueDisplay.TranslationResources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Forms.Integration;
using WinForm = System.Windows.Forms;
using System.Windows.Media.Effects;
using System.Diagnostics;
using System.IO;
using System.Data.SqlClient;
using QueueDisplay.DatabaseAccess;

namespace QueueDisplay.View
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindows : Window
    {
        /// <summary>
        /// Plain properties with no change notification of their own, so they are filled before
        /// InitializeComponent and the bindings read them at load.
        /// </summary>
        public bool ServingEnable { get; set; }
        public bool InsertPreviousOrderEnable { get; set; }
        public int InsertPreviousOrderInterval { get; set; }

        public bool ImageEnable { get; set; }
        public bool Video1Enable { get; set; }
        public bool Video2Enable { get; set; }
        public bool Video3Enable { get; set; }
        public bool AnimationEnable { get; set; }        
        public bool SoundEnable { get; set; }
        public bool ServingPointerEnable { get; set; }
        public bool ShowElapsedTimeOnServing { get; set; }
        public bool ShowElapsedTimeOnInProcess { get; set; }
        public bool TableNameInstead { get; set; }


        /// <summary>
        /// The true initializers are overwritten in the constructor, so the stored settings decide
        /// what is shown.
        /// </summary>
        public bool ShowDineIn { get; set; } = true;
        public bool ShowTakeOut { get; set; } = true;
        public bool ShowEatIn { get; set; } = true;
        public bool ShowDelivery { get; set; } = true;
        public bool ShowDriveThru { get; set; } = true;
        public bool ShowCatering { get; set; } = true;


        /// <summary>
        /// Only the time-of-day part matters: it encodes the serving removal period as a duration
        /// past midnight, so 00:05:00 stands for 300 seconds.
        /// </summary>
        public DateTime ServingTimespan { get; set; }       

        /// <summary>
        /// The path properties are dependency properties so that a file chosen in Button_Click
        /// updates the bound controls while the window is open; each defaults to an empty string.
        /// </summary>
        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set { SetValue(ImagePathProperty, value); }
        }
        public string Video1Path
        {
            get { return (string)GetValue(Video1PathProperty); }
            set { SetValue(Video1PathProperty, value); }
        }
        public string Video2Path
        {
            get { return (string)GetValue(Video2PathProperty); }
            set { SetValue(Video2PathProperty, value); }
        }
        public string Video3Path
        {
            get { return (string)GetValue(Video3PathProperty); }
            set { SetValue(Video3PathProperty, value); }
        }        
        public string SoundPath
        {
            get { return (string)GetValue(SoundPathProperty); }
            set { SetValue(SoundPathProperty, value); }
        }

        /// <summary>
        /// 0 means en-US and any other value the second language; the metadata default of -1 is
        /// always replaced in the constructor.
        /// </summary>
        public int LangID
        {
            get { return (int)GetValue(LangIDProperty); }
            set { SetValue(LangIDProperty, value); }
        }

        /// <summary>
        /// The language selected when the window opened; the OK handler compares against it to
        /// decide whether to offer a restart.
        /// </summary>
        private Int32 orginalLangID;

        public SettingsWindows()
        {
            // All values are copied before InitializeComponent so the bindings find them when the
            // XAML is loaded.
            ServingPointerEnable = Settings.Default.ServingPointerEnable;
            InsertPreviousOrderEnable = Settings.Default.InsertOldOrderEnable;
            AnimationEnable = Settings.Default.AnimationEnable;

            ImageEnable = Settings.Default.BackgroundEanble;
            ImagePath = Settings.Default.BackgroundPath;

            ServingEnable = Settings.Default.ServingEnableRemoval;

            SoundEnable = Settings.Default.SoundEnable;
            Video1Enable = Settings.Default.Video1Enable;
            Video2Enable = Settings.Default.Video2Enable;
            Video3Enable = Settings.Default.Video3Enable;

            Video1Path = Settings.Default.Video1Path;
            Video2Path = Settings.Default.Viedo2Path;
            Video3Path = Settings.Default.Video3Path;
            SoundPath = Settings.Default.SoundEffectPath;

            ShowElapsedTimeOnServing = Settings.Default.ShowElapsedTimeOnServing;
            ShowElapsedTimeOnInProcess = Settings.Default.ShowElapsedTimeOnInProcess;
            TableNameInstead = Settings.Default.TableNameInstead;

            ShowDineIn = Settings.Default.ShowDineIn;
            ShowTakeOut = Settings.Default.ShowTakeOut;
            ShowEatIn = Settings.Default.ShowEatIn;
            ShowDelivery = Settings.Default.ShowDelivery;
            ShowDriveThru = Settings.Default.ShowDriveThru;
            ShowCatering = Settings.Default.ShowCatering;

            // Any culture other than en-US maps to 1, so an unrecognised culture is treated as the
            // second language.
            if (TranslationResources.Resource.Culture.Name == "en-US")
            {
                LangID = 0;
            }
            else
            {
                LangID = 1;
            }
            orginalLangID = LangID;


            InitializeComponent();

            this.Title = Resource.settings;
        }

        public static readonly DependencyProperty ImagePathProperty =
            DependencyProperty.Register("ImagePath", typeof(string),
                typeof(SettingsWindows), new PropertyMetadata(""));

        public static readonly DependencyProperty Video1PathProperty =
           DependencyProperty.Register("Video1Path", typeof(string),
               typeof(SettingsWindows), new PropertyMetadata(""));

        public static readonly DependencyProperty Video2PathProperty =
           DependencyProperty.Register("Video2Path", typeof(string),
               typeof(SettingsWindows), new PropertyMetadata(""));

        public static readonly DependencyProperty Video3PathProperty =
           DependencyProperty.Register("Video3Path", typeof(string),
               typeof(SettingsWindows), new PropertyMetadata(""));       

        public static readonly DependencyProperty SoundPathProperty =
          DependencyProperty.Register("SoundPath", typeof(string),
              typeof(SettingsWindows), new PropertyMetadata(""));

        public static readonly DependencyProperty LangIDProperty =
          DependencyProperty.Register("LangID", typeof(int),
              typeof(SettingsWindows), new PropertyMetadata(-1));


        /// <summary>
        /// Limits the picker to the 12 hours after today's midnight and shows the stored period as
        /// a time of day, so a stored 300 becomes today at 00:05:00. A stored period outside 0 to
        /// 43200 seconds falls outside that range, and the picker does not accept the value.
        /// </summary>
        private void AutoRemovalTimePicker_Loaded(object sender, RoutedEventArgs e)
        {
            var dateTimePicker = (WinForm.DateTimePicker)((WindowsFormsHost)sender).Child;
            dateTimePicker.MinDate = DateTime.Now.Date;
            dateTimePicker.MaxDate = DateTime.Now.Date.AddHours(12);
            ServingTimespan = DateTime.Now.Date.AddSeconds(Settings.Default.ServingRemovePeriod);
            dateTimePicker.Value = ServingTimespan;
        }

        /// <summary>
        /// Loads the stored interval into both the property and the control; the value must lie
        /// within the control's Minimum and Maximum for the assignment to be accepted.
        /// </summary>
        private void NumericUpDown_Loaded(object sender, RoutedEventArgs e)
        {
            var numericUpDown = (WinForm.NumericUpDown)((WindowsFormsHost)sender).Child;
            InsertPreviousOrderInterval = Settings.Default.InsertOldOrderPeriod;
            numericUpDown.Value = InsertPreviousOrderInterval;

        }

        /// <summary>
        /// Keeps the full date and time; only its time of day is stored when OK is clicked.
        /// </summary>
        private void DateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            ServingTimespan = ((WinForm.DateTimePicker)sender).Value;
        }

        private void NumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // The cast drops any fractional part of the decimal, so 2.7 becomes 2.
            InsertPreviousOrderInterval = (int)(((WinForm.NumericUpDown)sender).Value);
        }

        /// <summary>
        /// Every edited value is written into Settings.Default first, so the values are in place
        /// when MainWindow.Instance.LoadSettings runs.
        /// </summary>
        private void DialogBase_OKClicked(object sender, RoutedEventArgs e)
        {
            Settings.Default.ServingPointerEnable = ServingPointerEnable;
            Settings.Default.InsertOldOrderPeriod = InsertPreviousOrderInterval;
            Settings.Default.AnimationEnable = AnimationEnable;
            

            Settings.Default.BackgroundEanble = ImageEnable;
            Settings.Default.BackgroundPath = ImagePath;

            Settings.Default.ServingEnableRemoval = ServingEnable;
            // Converts the picker's time of day back to seconds, so 01:30:00 gives 5400 and
            // 00:05:00 gives 300.
            Settings.Default.ServingRemovePeriod = (int)ServingTimespan.TimeOfDay.TotalSeconds;

            Settings.Default.InsertOldOrderEnable = InsertPreviousOrderEnable;

           
            Settings.Default.SoundEnable = SoundEnable;
            Settings.Default.Video1Enable = Video1Enable;
            Settings.Default.Video2Enable = Video2Enable;
            Settings.Default.Video3Enable = Video3Enable;


            Settings.Default.Video1Path = Video1Path;
            Settings.Default.Viedo2Path = Video2Path;
            Settings.Default.Video3Path = Video3Path;
            Settings.Default.SoundEffectPath = SoundPath;

            Settings.Default.ShowElapsedTimeOnServing = ShowElapsedTimeOnServing;
            Settings.Default.ShowElapsedTimeOnInProcess = ShowElapsedTimeOnInProcess;
            Settings.Default.TableNameInstead = TableNameInstead;

            Settings.Default.ShowDineIn = ShowDineIn;
            Settings.Default.ShowTakeOut = ShowTakeOut;
            Settings.Default.ShowEatIn = ShowEatIn;
            Settings.Default.ShowDelivery = ShowDelivery;
            Settings.Default.ShowDriveThru = ShowDriveThru;
            Settings.Default.ShowCatering = ShowCatering;


            // Only zero and non-zero are distinguished: 0 stores en-US and anything else stores
            // ar-BH.
            if (LangID == 0)
            {
                Settings.Default.Culture = "en-US";
            }
            else
            {
                Settings.Default.Culture = "ar-BH";
            }

            // Save runs only when LoadSettings returns true, after the confirmation box is closed;
            // otherwise the new values stay in Settings.Default in memory but are not written to
            // disk.
            if (MainWindow.Instance.LoadSettings())
            {
                MessageBox.Show(Resource.settingsApplied, "Done", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Settings.Default.Save();
            }

            // The prompt depends only on whether the language changed, not on the LoadSettings
            // result. Process.Start launches a new copy of the executable from the entry
            // assembly's location, and Environment.Exit then ends this process.
            if(LangID != orginalLangID)
            {
               if(MessageBox.Show("Restart Now ?", "Need Restart", MessageBoxButton.YesNo , MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Process.Start(Application.ResourceAssembly.Location);
                    Environment.Exit(0);
                }
            }
           
        }


        /// <summary>
        /// The clicked button's Uid chooses which path to set. The filter starts as video formats
        /// and is replaced for the image and sound cases. Cancelling the dialog, or an Uid that
        /// matches no case, leaves every path unchanged.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            WinForm.OpenFileDialog openFileDialog = new WinForm.OpenFileDialog();
            openFileDialog.Filter = "mp4,avi|*.mp4;*.avi";


            switch (((Button)sender).Uid)
            {
                case "img":                    
                    openFileDialog.Filter = "PNG,JPG,JPEG,bmp,gif|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
                    if (openFileDialog.ShowDialog() == WinForm.DialogResult.OK)
                        ImagePath = openFileDialog.FileName;
                    break;
                case "video1":                  
                    if (openFileDialog.ShowDialog() == WinForm.DialogResult.OK)
                        Video1Path = openFileDialog.FileName;
                    break;
                case "video2":
                    if (openFileDialog.ShowDialog() == WinForm.DialogResult.OK)
                        Video2Path = openFileDialog.FileName;
                    break;
                case "video3":
                    if (openFileDialog.ShowDialog() == WinForm.DialogResult.OK)
                        Video3Path = openFileDialog.FileName;
                    break;                
                case "sound":
                    openFileDialog.Filter = "wav|*.wav";
                    // Browsing starts in the Sounds folder under the application's base directory.
                    openFileDialog.InitialDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Sounds\");
                    if (openFileDialog.ShowDialog() == WinForm.DialogResult.OK)
                        SoundPath = openFileDialog.FileName;
                    break;
            }
        }

        /// <summary>
        /// Reset restores every setting to its default value, and Reload reads the values again.
        /// The stored server configuration is then deleted, and no Save call is needed for the
        /// reset to apply.
        /// </summary>
        private void DialogBase_SecondaryClicked(object sender, RoutedEventArgs e)
        {
            Settings.Default.Reset();
            Settings.Default.Reload();

            ServerConfiguration.DeleteServerConfig();
            // The check uses the language still selected in this window rather than the reset
            // value, so a restart is offered whenever a language other than 0 is chosen.
            if (LangID != 0)
            {
                if(MessageBox.Show("Restart Now ?", "Need Restart", MessageBoxButton.YesNo , MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // After a restart request this instance ends without reloading settings into
                    // the main window, as the language change above does.
                    Process.Start(Application.ResourceAssembly.Location);
                    Environment.Exit(0);
                    return;
                }
            }
            // Setting DialogResult closes the window and reports success to the caller of
            // ShowDialog; this happens only when LoadSettings returns true.
            if (MainWindow.Instance.LoadSettings())
            {
                MessageBox.Show(Resource.defaultSettings, "Done", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                DialogResult = true;
            }           
        }
    }
}

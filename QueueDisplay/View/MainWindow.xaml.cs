/*
 * Runs the main queue display window. Its grid limits and display flags are dependency properties
 * that XAML can bind to. It applies saved settings to the videos, the background image and both
 * check lists, and it ticks once a second to expire old serving checks and refresh elapsed times.
 * LoadSettings filters checks by service type, then trims each list to its grid capacity, then
 * sets the serving pointer, and each step relies on the one before it. Two quick mouse downs
 * reveal a settings border, and its button opens a modal settings dialog.
 */
using QueueDisplay.CustomView;
using QueueDisplay.ViewModel;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;

namespace QueueDisplay.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// A DispatcherTimer created here ticks on the UI thread, so the tick handler can change
        /// the bound collections directly.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Holds the most recently constructed window; LoadSettings reaches the video and image
        /// elements through it rather than through this.
        /// </summary>
        public static MainWindow Instance { get; private set; }
        public ViewModel.MainWindowViewModel ViewModel { get; set; }

        /// <summary>
        /// Both lists default to 8 rows by 2 columns, giving 16 cells each; the Adjust methods
        /// reset these on every settings load.
        /// </summary>
        public static readonly DependencyProperty MAX_INPROCESS_ROWS_COUNTProperty = DependencyProperty.Register(nameof(MAX_INPROCESS_ROWS_COUNT), typeof(int), typeof(MainWindow), new PropertyMetadata(8));
        public static readonly DependencyProperty MAX_SERVING_ROWS_COUNTProperty = DependencyProperty.Register(nameof(MAX_SERVING_ROWS_COUNT), typeof(int), typeof(MainWindow), new PropertyMetadata(8));
        public static readonly DependencyProperty MAX_SERVING_COLUMNS_COUNTProperty = DependencyProperty.Register(nameof(MAX_SERVING_COLUMNS_COUNT), typeof(int), typeof(MainWindow), new PropertyMetadata(2));
        public static readonly DependencyProperty MAX_INPROCESS_COLUMNS_COUNTProperty = DependencyProperty.Register(nameof(MAX_INPROCESS_COLUMNS_COUNT), typeof(int), typeof(MainWindow), new PropertyMetadata(2));
        public static readonly DependencyProperty ShowServingPointerProperty = DependencyProperty.Register(nameof(ShowServingPointer), typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty AllowAnimationProperty = DependencyProperty.Register(nameof(AllowAnimation), typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        /// <summary>
        /// This default applies only until the constructor overwrites it from the translation
        /// resource string.
        /// </summary>
        public static readonly DependencyProperty ServingFontSizeProperty = DependencyProperty.Register(nameof(ServingFontSize), typeof(double), typeof(MainWindow), new PropertyMetadata(36.0));
        public static readonly DependencyProperty ShowElapsedTimeInServingProperty = DependencyProperty.Register(nameof(ShowElapsedTimeInServing), typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowElapsedTimeInProcessProperty = DependencyProperty.Register(nameof(ShowElapsedTimeInProcess), typeof(bool), typeof(MainWindow), new PropertyMetadata(false));

        public int MAX_INPROCESS_ROWS_COUNT
        {
            get => (int)GetValue(MAX_INPROCESS_ROWS_COUNTProperty);
            set => SetValue(MAX_INPROCESS_ROWS_COUNTProperty, value);
        }

        public int MAX_SERVING_ROWS_COUNT
        {
            get => (int)GetValue(MAX_SERVING_ROWS_COUNTProperty);
            set => SetValue(MAX_SERVING_ROWS_COUNTProperty, value);
        }

        public int MAX_SERVING_COLUMNS_COUNT
        {
            get => (int)GetValue(MAX_SERVING_COLUMNS_COUNTProperty);
            set => SetValue(MAX_SERVING_COLUMNS_COUNTProperty, value);
        }

        public int MAX_INPROCESS_COLUMNS_COUNT
        {
            get => (int)GetValue(MAX_INPROCESS_COLUMNS_COUNTProperty);
            set => SetValue(MAX_INPROCESS_COLUMNS_COUNTProperty, value);
        }

        public bool ShowServingPointer
        {
            get => (bool)GetValue(ShowServingPointerProperty);
            set => SetValue(ShowServingPointerProperty, value);
        }

        public bool AllowAnimation
        {
            get => (bool)GetValue(AllowAnimationProperty);
            set => SetValue(AllowAnimationProperty, value);
        }

        public double ServingFontSize
        {
            get => (double)GetValue(ServingFontSizeProperty);
            set => SetValue(ServingFontSizeProperty, value);
        }

        public bool ShowElapsedTimeInServing
        {
            get => (bool)GetValue(ShowElapsedTimeInServingProperty);
            set => SetValue(ShowElapsedTimeInServingProperty, value);
        }

        public bool ShowElapsedTimeInProcess
        {
            get => (bool)GetValue(ShowElapsedTimeInProcessProperty);
            set => SetValue(ShowElapsedTimeInProcessProperty, value);
        }

        /// <summary>
        /// A resource value of "0" gives left to right; any other value, including a missing one,
        /// gives right to left.
        /// </summary>
        public FlowDirection WindowDirection
        {
            get => QueueDisplay.TranslationResources.Resource.flowDirection == "0" ? FlowDirection.LeftToRight : FlowDirection.RightToLeft;
        }
        
        public MainWindow()
        {
            // Assigned before LoadSettings runs, because LoadSettings goes through Instance to
            // reach the named elements.
            Instance = this;

            InitializeComponent();
            
            // Created before LoadSettings, which reads and trims this view model's check
            // collections.
            ViewModel = new ViewModel.MainWindowViewModel();

            // The one-second interval sets the granularity of both auto-removal and the
            // elapsed-time display.
            dispatcherTimer.Interval = TimeSpan.FromSeconds(1);
            dispatcherTimer.Tick += DispatcherTimer_Tick;
            dispatcherTimer.Start();

            // A failed load shows its own message box and returns false; the result is ignored
            // here, so the window still opens.
            LoadSettings();

            // Bindings to the view model attach only after the lists have been filtered and
            // trimmed.
            DataContext = ViewModel;
            // Double.Parse uses the current culture and throws on a null or malformed value, which
            // ends construction with an exception.
            ServingFontSize = Double.Parse(QueueDisplay.TranslationResources.Resource.servingFontSize);
        }

        

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Removal runs first, so checks that expire on this tick are not given a new elapsed
            // time.
            TryRunAutoRemoveServingCheck();
            TryCalculateElapsedTimeOfChecks();
        }

        /// <summary>
        /// Each check's elapsed time is recomputed from PlacedTime against local now, and only for
        /// lists whose flag is on. When a flag is off, that list keeps its last computed times.
        /// </summary>
        void TryCalculateElapsedTimeOfChecks()
        {
            if (ShowElapsedTimeInServing)
            {
                foreach (var item in ViewModel.ServingChecks)
                {
                    item.ElapsedTime = DateTime.Now - item.PlacedTime;
                }
            }

            if (ShowElapsedTimeInProcess)
            {
                foreach (var item in ViewModel.InProcessChecks)
                {
                    item.ElapsedTime = DateTime.Now - item.PlacedTime;
                }
            }
        }

        /// <summary>
        /// Walks ServingChecks from the end, so RemoveAt does not shift items still to be visited.
        /// For example, with a period of 60, a check placed 61 seconds ago is removed because 61
        /// &gt; 60, while one at exactly 60 seconds stays. Nothing is removed while
        /// ServingEnableRemoval is off.
        /// </summary>
        void TryRunAutoRemoveServingCheck()
        {
            if (Properties.Settings.Default.ServingEnableRemoval)
            {
                var period = Properties.Settings.Default.ServingRemovePeriod;
                for (int i = ViewModel.ServingChecks.Count - 1; i >= 0; i--)
                {
                    var seconds = (DateTime.Now - ViewModel.ServingChecks[i].PlacedTime).TotalSeconds;
                    if ( seconds > period)
                    {
                        ViewModel.ServingChecks.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when every step succeeds. On the first exception, each inner catch rethrows
        /// to the outer one, which shows the message and returns false. Steps after the failing one
        /// do not run, but changes made before it stay applied.
        /// </summary>
        public bool LoadSettings()
        {
            try
            {
                AllowAnimation = Properties.Settings.Default.AnimationEnable;
                ShowServingPointer = Properties.Settings.Default.ServingPointerEnable;

                try
                {
                    // An enabled video is given its path and started, and a disabled one has its
                    // source cleared. A path the Uri constructor cannot parse throws and ends the
                    // load.
                    if (Properties.Settings.Default.Video1Enable)
                    {
                        Instance.video1.Source = new Uri(Properties.Settings.Default.Video1Path);
                        Instance.video1.Play();
                    }
                    else
                    {
                        Instance.video1.Source = null;
                    }
                }
                catch (Exception ex)
                {

                    throw ex;
                }

                try
                {
                    if (Properties.Settings.Default.Video2Enable)
                    {
                        Instance.video2.Source = new Uri(Properties.Settings.Default.Viedo2Path);
                        Instance.video2.Play();
                    }
                    else
                    {
                        Instance.video2.Source = null;
                    }
                }
                catch (Exception ex)
                {

                    throw ex;
                }

                try
                {
                    if (Properties.Settings.Default.Video3Enable)
                    {
                        Instance.video3.Source = new Uri(Properties.Settings.Default.Video3Path);
                        Instance.video3.Play();
                    }
                    else
                    {
                        Instance.video3.Source = null;
                    }
                }
                catch (Exception ex)
                {

                    throw ex;
                }

                try
                {
                    // When disabled, the background image is both cleared and collapsed.
                    if (Properties.Settings.Default.BackgroundEanble)
                    {
                        Instance.image.Source = new BitmapImage(new Uri(Properties.Settings.Default.BackgroundPath));
                        Instance.image.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Instance.image.Source = null;
                        Instance.image.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {

                    throw ex;
                }


                // Checks of hidden service types go first, so the space adjustment trims only
                // shown checks and the pointer goes to a check that stays.
                RefreshCurrentChecks();

                try
                {
                    if (Properties.Settings.Default.ShowElapsedTimeOnServing)
                    {
                        // The flag is set before AdjustServingSpace, and the same setting value is
                        // passed to it.
                        ShowElapsedTimeInServing = true;
                    }
                    else
                    {
                        ShowElapsedTimeInServing = false;
                    }

                    // With elapsed time shown, the serving grid becomes 8 rows by 1 column. A list
                    // of 12 checks then loses its last 4 and keeps 8.
                    AdjustServingSpace(Properties.Settings.Default.ShowElapsedTimeOnServing);
                }
                catch (Exception ex)
                {

                    throw ex;
                }


                try
                {
                    if (Properties.Settings.Default.ShowElapsedTimeOnInProcess)
                    {
                        ShowElapsedTimeInProcess = true;
                    }
                    else
                    {
                        ShowElapsedTimeInProcess = false;
                    }

                    // The in-process grid is 8 by 2 either way, so with elapsed time shown, only
                    // checks past the sixteenth are removed.
                    AdjustInProcessSpace(Properties.Settings.Default.ShowElapsedTimeOnInProcess);
                }
                catch (Exception ex)
                {

                    throw ex;
                }


                try
                {
                    // Only the first serving check is marked, and the others keep whatever IsFirst
                    // they had. With the pointer off, or with an empty list, the else branch
                    // clears the flag on every check; for an empty list it visits nothing.
                    if (Properties.Settings.Default.ServingPointerEnable && ViewModel.ServingChecks.Count > 0)
                    {
                        ViewModel.ServingChecks.FirstOrDefault().IsFirst = true;
                    }
                    else
                    {
                        ViewModel.ServingChecks.ToList().ForEach(p => p.IsFirst = false);
                    }

                }
                catch (Exception ex)
                {
                    throw ex;

                }

                return true;
            }
            catch (Exception ex)
            {
                // A single message box reports whichever step failed first, and false tells the
                // caller that the load was incomplete.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Removes checks whose service type is hidden in settings, going backward so each removal
        /// leaves the unvisited indices valid. It then calls UpdateBinding on every check left in
        /// both lists.
        /// </summary>
        void RefreshCurrentChecks()
        {
            for (int i = ViewModel.ServingChecks.Count - 1; i >= 0; i--)
            {
                TryRemoveCheckDependsOnSelectedBusiType(ViewModel.ServingChecks, i);
            }

            for (int i = ViewModel.InProcessChecks.Count - 1; i >= 0; i--)
            {
                TryRemoveCheckDependsOnSelectedBusiType(ViewModel.InProcessChecks, i);
            }

            foreach (var item in ViewModel.ServingChecks)
            {
                item.UpdateBinding();
            }

            foreach (var item in ViewModel.InProcessChecks)
            {
                item.UpdateBinding();
            }
        }

        /// <summary>
        /// Removes the check at idx when its BusiType matches one of six codes and that code's Show
        /// setting is off. Any other code, including null, keeps the check. Callers pass indices
        /// from the end downward, so idx stays in range after each removal.
        /// </summary>
        void TryRemoveCheckDependsOnSelectedBusiType<T>(System.Collections.ObjectModel.ObservableCollection<T> checkBases, int idx) where T : Model.CheckBase
        {
            var check = checkBases[idx];

            if (check.BusiType == "D" && !Properties.Settings.Default.ShowDineIn)
            {
                checkBases.RemoveAt(idx);
            }
            else if (check.BusiType == "T" && !Properties.Settings.Default.ShowTakeOut)
            {
                checkBases.RemoveAt(idx);
            }
            else if (check.BusiType == "E" && !Properties.Settings.Default.ShowEatIn)
            {
                checkBases.RemoveAt(idx);
            }
            else if (check.BusiType == "R" && !Properties.Settings.Default.ShowDelivery)
            {
                checkBases.RemoveAt(idx);
            }
            else if (check.BusiType == "C" && !Properties.Settings.Default.ShowDriveThru)
            {
                checkBases.RemoveAt(idx);
            }
            else if (check.BusiType == "A" && !Properties.Settings.Default.ShowCatering)
            {
                checkBases.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Both branches end at 8 rows by 2 columns, whatever the current values are. Only when
        /// elapsed time is shown are checks beyond the 16 cells removed from the end of the list.
        /// If ViewModel is null, the null-conditional comparison is false and the loop is skipped.
        /// </summary>
        void AdjustInProcessSpace(bool showTimeElapsed = false)
        {
            if (showTimeElapsed)
            {
                MAX_INPROCESS_ROWS_COUNT = MAX_INPROCESS_ROWS_COUNT != 8 ? 8 : MAX_INPROCESS_ROWS_COUNT;
                MAX_INPROCESS_COLUMNS_COUNT = MAX_INPROCESS_COLUMNS_COUNT != 2 ? 2 : MAX_INPROCESS_COLUMNS_COUNT;
                while (ViewModel?.InProcessChecks.Count > MAX_INPROCESS_ROWS_COUNT * MAX_INPROCESS_COLUMNS_COUNT)
                {
                    ViewModel.InProcessChecks.RemoveAt(ViewModel.InProcessChecks.Count - 1);
                }
            }
            else
            {
                MAX_INPROCESS_ROWS_COUNT = MAX_INPROCESS_ROWS_COUNT != 8 ? 8 : MAX_INPROCESS_ROWS_COUNT;
                MAX_INPROCESS_COLUMNS_COUNT = MAX_INPROCESS_COLUMNS_COUNT != 2 ? 2 : MAX_INPROCESS_COLUMNS_COUNT;
            }
        }

        /// <summary>
        /// With elapsed time shown, the grid becomes 8 rows by 1 column and checks are removed from
        /// the end until at most 8 remain. With it hidden, the grid becomes 8 by 2 without
        /// trimming, so checks removed earlier do not come back.
        /// </summary>
        void AdjustServingSpace(bool showTimeElapsed = false)
        {
            if (showTimeElapsed)
            {
                MAX_SERVING_ROWS_COUNT = MAX_SERVING_ROWS_COUNT != 8 ? 8 : MAX_SERVING_ROWS_COUNT;
                MAX_SERVING_COLUMNS_COUNT = MAX_SERVING_COLUMNS_COUNT != 1 ? 1 : MAX_SERVING_COLUMNS_COUNT;
                while (ViewModel?.ServingChecks.Count > MAX_SERVING_ROWS_COUNT * MAX_SERVING_COLUMNS_COUNT)
                {
                    ViewModel.ServingChecks.RemoveAt(ViewModel.ServingChecks.Count - 1);
                }
            }
            else
            {
                MAX_SERVING_ROWS_COUNT = MAX_SERVING_ROWS_COUNT != 8 ? 8 : MAX_SERVING_ROWS_COUNT;
                MAX_SERVING_COLUMNS_COUNT = MAX_SERVING_COLUMNS_COUNT != 2 ? 2 : MAX_SERVING_COLUMNS_COUNT;
            }
        }

        /// <summary>
        /// Time of the previous mouse down. It starts at DateTime.MinValue, so the first click can
        /// never count as the second of a pair.
        /// </summary>
        private DateTime lastClick;
        /// <summary>
        /// Hides the settings border before opening the dialog. ShowDialog blocks until the dialog
        /// closes.
        /// </summary>
        private void settingsButton_Click(object sender, RoutedEventArgs e)
        {
            var settingsWindows = new SettingsWindows();
            SettingsOrderVisibility(false);
            settingsWindows.ShowDialog();

        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Switches settingsBorder only between Visible and Collapsed, and changes it only when it
        /// is not already in the wanted state.
        /// </summary>
        private void SettingsOrderVisibility(bool visible)
        {
            if (!visible)
            {
                if (settingsBorder.Visibility == Visibility.Visible)
                {
                    settingsBorder.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (settingsBorder.Visibility != Visibility.Visible)
                {
                    settingsBorder.Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Only a double click that lands on the border itself, not on a child inside it, hides the
        /// border; the event is then marked handled.
        /// </summary>
        private void Window_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource == settingsBorder)
            {
                e.Handled = true;
                this.SettingsOrderVisibility(false);
            }
        }

        /// <summary>
        /// Two mouse downs less than one second apart show the settings border. Every click records
        /// its time, so a third quick click counts as well.
        /// </summary>
        private void window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var timeInterval = DateTime.Now - lastClick;
            if (timeInterval.TotalSeconds < 1)
            {
                SettingsOrderVisibility(true);
            }

            this.lastClick = DateTime.Now;
        }

        /// <summary>
        /// Loops the video that ended by switching it to manual control, rewinding to zero and
        /// playing again. Play on a MediaElement takes effect only when LoadedBehavior is Manual.
        /// </summary>
        private void video_MediaEnded(object sender, RoutedEventArgs e)
        {
            (sender as MediaElement).UnloadedBehavior = MediaState.Manual;
            (sender as MediaElement).LoadedBehavior = MediaState.Manual;
            (sender as MediaElement).Position = TimeSpan.Zero;
            (sender as MediaElement).Play();
        }
    }
}

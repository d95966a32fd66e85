using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using QueueDisplay.Helpers;
using QueueDisplay.Model;
using QueueDisplay.Properties;

namespace QueueDisplay.ViewModel
{
    /// <summary>
    /// The checks that MainWindow shows. It starts ModelResolver and moves the checks from its
    /// queues into the collections on the window's thread, since the detectors report from theirs.
    /// </summary>
    public class MainWindowViewModel
    {
        private readonly ModelResolver _modelResolver = new ModelResolver();
        private readonly SoundManager _soundManager = new SoundManager();
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public ObservableCollection<ServingCheck> ServingChecks { get; } = new ObservableCollection<ServingCheck>();
        public ObservableCollection<InProcessCheck> InProcessChecks { get; } = new ObservableCollection<InProcessCheck>();

        public MainWindowViewModel()
        {
            _modelResolver.OrderInProcess += () => _dispatcher.Invoke(MoveInProcessChecks);
            _modelResolver.OrderReady += () => _dispatcher.Invoke(MoveServingChecks);
            _modelResolver.OrderCancelled += checks => _dispatcher.Invoke(() => RemoveCancelledChecks(checks));
            _modelResolver.StartDepandency();
        }

        private void MoveInProcessChecks()
        {
            MoveChecks(_modelResolver.QueueSystem.InProcessChecks, InProcessChecks);
        }

        /// <summary>
        /// The sound plays once for the new ready checks.
        /// </summary>
        private void MoveServingChecks()
        {
            int moved = MoveChecks(_modelResolver.QueueSystem.ServingChecks, ServingChecks);
            for (int i = 0; i < ServingChecks.Count; i++)
            {
                ServingChecks[i].IsFirst = i == 0;
            }
            if (moved > 0 && Settings.Default.SoundEnable)
            {
                _soundManager.StartSoundPlayer(Settings.Default.SoundEffectPath, false);
            }
        }

        /// <summary>
        /// Each check leaves the in-process list (a ready one, or an in-process one reported again)
        /// and goes into the target list. The queue holds the newest check first, so the new checks
        /// go, in that order, above the ones already shown. Returns how many were moved.
        /// </summary>
        private int MoveChecks<T>(Queue<T> queue, ObservableCollection<T> target) where T : CheckBase
        {
            int index = 0;
            while (queue.Count > 0)
            {
                var check = queue.Dequeue();
                Remove(InProcessChecks, check.SaleDate, check.CheckNo);
                target.Insert(index++, check);
            }
            return index;
        }

        private void RemoveCancelledChecks(List<KeyValuePair<string, string>> checks)
        {
            foreach (var check in checks)
            {
                Remove(ServingChecks, check.Key, check.Value);
                Remove(InProcessChecks, check.Key, check.Value);
            }
        }

        private static void Remove<T>(ObservableCollection<T> checks, string saleDate, string checkNo) where T : CheckBase
        {
            for (int i = checks.Count - 1; i >= 0; i--)
            {
                if (checks[i].SaleDate == saleDate && checks[i].CheckNo == checkNo)
                {
                    checks.RemoveAt(i);
                }
            }
        }
    }
}

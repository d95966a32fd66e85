/*
 * Base class that gives each coordinator a database connection and one shared progress window.
 * Subclasses report in CanRunCoordinator whether there is work and do it in Run, updating the
 * window through the protected helpers, which all pass through RunOnThread.
 */
using System;
using System.Windows.Forms;
using Coordinator.Forms;

namespace Coordinator.Base
{
    public abstract class BaseCoordinator
    {
        F_Progress _progressForm = new F_Progress();
        protected DatabaseHelper.Database Database;
        internal BaseCoordinator(string databaseIP)
        {
            Application.EnableVisualStyles();
            // The database name is fixed, while the user and password come from application
            // settings.
            this.Database = new DatabaseHelper.Database(databaseIP, "POPSR", Properties.Settings.Default.DatabaseUser, Properties.Settings.Default.DatabasePassword);
        }

        public abstract bool CanRunCoordinator { get; }
        public abstract void Run();

        protected void SetProgress(int percentage)
        {
            RunOnThread(() =>
            {
                _progressForm.SetProgress(percentage);
            });
            // Pumps pending window messages so the form can repaint between progress updates.
            Application.DoEvents();
        }

        protected void SetProgressMarquee()
        {
            RunOnThread(() =>
            {
                _progressForm.SetProgressMarquee();
            });
        }

        protected void ShowProgressForm()
        {
            RunOnThread(() =>
            {
                _progressForm.Show();
            });
        }

        protected void HideProgressForm()
        {
            RunOnThread(() =>
            {
                _progressForm.Hide();
            });
        }

        /// <summary>
        /// Uses a blocking Invoke to run the action on the progress form's thread when called from
        /// another thread, and otherwise runs it directly.
        /// </summary>
        private void RunOnThread(Action p)
        {
            if (_progressForm.InvokeRequired)
            {
                _progressForm.Invoke(p);
            }
            else
            {
                p();
            }
        }
    }
}

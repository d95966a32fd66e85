/*
 * A fixed, centred dialog without a control box that holds one progress bar, which callers switch
 * between a filled bar showing a set value and a marquee that runs with no value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Coordinator.Forms
{
    /// <summary>
    /// Shows the progress of an update, as a percentage or as a running bar.
    /// </summary>
    public class F_Progress : Form
    {
        private readonly ProgressBar _progressBar;

        public F_Progress()
        {
            Text = "Updating";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(400, 60);
            ControlBox = false;
            _progressBar = new ProgressBar { Left = 12, Top = 18, Width = 376, Height = 24 };
            Controls.Add(_progressBar);
        }

        public void SetProgress(int percentage)
        {
            // Setting Continuous again makes a bar left in marquee mode show the value.
            _progressBar.Style = ProgressBarStyle.Continuous;
            // Value throws ArgumentOutOfRangeException outside Minimum to Maximum, which keep
            // their defaults of 0 and 100 here.
            _progressBar.Value = percentage;
        }

        public void SetProgressMarquee()
        {
            _progressBar.Style = ProgressBarStyle.Marquee;
        }
    }
}

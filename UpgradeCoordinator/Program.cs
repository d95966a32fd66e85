/*
 * Runs one upgrade pass from command-line arguments, then restarts the main application. It first
 * stops the launcher processes, then builds an Upgrade that decides whether the coordinator may
 * run. An optional subscription id gates the Run call, and a failed check offers the user a dialog
 * to request an extension. The finally block restarts the main application whatever happened.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using Coordinator.Helpers;

namespace UpgradeCoordinator
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args == null || args.Length == 0) return;
            string mainApplication = args[0];
            // The second argument may list several launchers separated by commas, so "A,B" gives
            // two entries.
            string[] applicationLauncher = args[1].Split(',');
            string databaseIP = args[2];
            string componentName = args[3];
            string posID = args[4];
            // A missing or blank sixth argument skips the subscription check and allows the
            // upgrade.
            string subscriptionId = (args.Length > 5) ? args[5].Trim() : null;

            try
            {
                /* Kill all launcher because file will overite by upggrade coordinator */
                ProcessHelper.Kill(applicationLauncher);
                
                Coordinator.Upgrade upgradeCoordinator = new Coordinator.Upgrade(databaseIP, componentName, posID);
                if (upgradeCoordinator.CanRunCoordinator)
                {
                    bool executionState = false;

                    if (string.IsNullOrEmpty(subscriptionId))
                    {
                        executionState = true;
                    }
                    else
                    {
                        executionState = upgradeCoordinator.HasSubscription(subscriptionId);

                        // After a failed check, Run is skipped even if the user opens the
                        // extension dialog.
                        if (executionState == false)
                        {
                            DialogResult extendAnswer = MessageBox.Show(@"There's an update available for this machine .. but you can't update it due to expiry of upgrade subscription, if you want to extend your subscription press [Yes]" + "\n\n" + "Do you want to extend your license subscription ?", string.Empty, MessageBoxButtons.YesNo);
                            if (extendAnswer == DialogResult.Yes)
                            {
                                GeneralCertify.F_Request licTrial = new GeneralCertify.F_Request();
                                licTrial.ShowDialog();
                            }
                        }
                    }

                    if (executionState == true)
                    {
                        upgradeCoordinator.Run();
                        /* Delay for some time to make sure achive extract is completed */
                        Thread.Sleep(500);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message+ex.StackTrace);
            }
            finally
            {
                // Runs after success, refusal or an exception. Only the empty-arguments return
                // avoids the restart, and a failed start is ignored.
                try
                {
                    Process.Start(mainApplication, "NoCheckUpdate");
                }
                catch { }
            }
        }
    }
}

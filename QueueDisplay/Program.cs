/*
 * Starts the queue display by first ending the process when another copy already holds a named
 * mutex, then setting the resource culture from settings. It then loops until a server IP and POS
 * ID give a working database connection, asking the user through ServerWindow when they don't, and
 * checks the license through ActiviationHelper. Finally it registers with Coordinator.Client and
 * shows MainWindow modally. The license callbacks query the static DataBase, so SetupDBConnection
 * must run before RunCertification. A cancelled server dialog or a failed license ends the process
 * with exit code 0.
 */
using System;
using System.Globalization;
using System.Threading;
using DatabaseHelper;
using POPsMiddleEast_Certify.Helper;
using QueueDisplay.Properties;
using QueueDisplay.TranslationResources;
using QueueDisplay.View;

namespace QueueDisplay
{
    class Program
    {
        /// <summary>
        /// Combined with the "QDS_" prefix to form the mutex name, so all copies of this display
        /// share one mutex.
        /// </summary>
        public const string APPGUID = "{DABFF392-EE42-4871-8AE0-2CD658271622}";  //This is theapp guid
        /// <summary>
        /// Assigned only in SetupDBConnection after a connection test passes, then read by the
        /// certification callbacks.
        /// </summary>
        public static Database DataBase;
        public const string DB = "POPSR";
        public const string USERNAME = "sa";
        public const string PASSWORD = "<DB_PASSWORD>";
        public const string COMPONENET_NAME = "QDS";
        /// <summary>
        /// The same value is checked against the POS record and passed to ActiviationHelper.InitEx.
        /// </summary>
        public const int POS_TYPE = 4;

        [STAThread]
        static void Main(params string[] args)
        {

            bool createdNew;
            //This mutex is to check that only one instance of this component is running
            Mutex mutex = new Mutex(true, "QDS_" + APPGUID, out createdNew);
            // createdNew is false when another process already owns a mutex of this name.
            if (!createdNew)
            {
                //Exit if an instance of this app is already running
                Environment.Exit(0);
                return;
            }
            //Get culture from settings
            Resource.Culture = new CultureInfo(Settings.Default.Culture);

            //read Server configuration file & Establish server connection
            SetupDBConnection();
            //Check Certification
            var certResult = RunCertification();
            if (!certResult)
                return;
            //Register with the update server, so that its do_update reaches this display
            try
            {
                // Item2 is the server IP and Item1 the POS ID, the same order SetupDBConnection
                // uses.
                var config = QueueDisplay.Helpers.ServerConfiguration.ReadServerConfig();
                Coordinator.Client.Init(config.Item2, COMPONENET_NAME, config.Item1);
            }
            catch
            {
            }
            // The empty catch means a failed registration never keeps the display from opening.
            MainWindow mainWindow = new MainWindow();
            mainWindow.ShowDialog();
            // ShowDialog blocks until the window closes, and KeepAlive keeps the mutex reachable
            // until then so it isn't collected and released early.
            GC.KeepAlive(mutex);
        }
        private static void SetupDBConnection()
        {
            var connectionOk = false;
            string posId, serverIP;
            var config = QueueDisplay.Helpers.ServerConfiguration.ReadServerConfig();
            // With no saved config both values become null, which skips the connection test and
            // opens ServerWindow at once.
            posId = config?.Item1;
            serverIP = config?.Item2;
            // Each pass tests the current values and, on failure, reopens the dialog prefilled
            // with them, so the loop ends only on success or when the user cancels.
            while (true)
            {
                if (!string.IsNullOrWhiteSpace(serverIP))
                {
                    //Test connection
                    if (!Database.CheckConnection(serverIP, DB, USERNAME, PASSWORD))
                    {
                        System.Windows.MessageBox.Show("Connection failed with the database, Please check the server connectivity", "Error",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                    else
                    {
                        DataBase = new Database(serverIP, DB, USERNAME, PASSWORD);
                        // The POS ID must exist with type POS_TYPE (4); a good connection with a
                        // wrong ID still loops back to the dialog.
                        if (!DataBase.CheckPosType(posId, POS_TYPE))
                        {
                            System.Windows.MessageBox.Show("Connection OK, But the POS ID is not correct", "Done",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        }
                        else
                        {
                            DataBase.InitPOS(posId);
                            // Config is saved only after both checks pass, so the next start
                            // reuses values that are known to work.
                            QueueDisplay.Helpers.ServerConfiguration.WriteServerConfig(posId, serverIP);
                            connectionOk = true;
                        }
                    }
                }
                if (!connectionOk)
                {
                    var serverWindow = new ServerWindow(posId, serverIP);
                    serverWindow.ShowDialog();
                    // DialogResult is a nullable bool; only the dialog's OK handler sets it to
                    // true.
                    if (serverWindow.DialogResult == true)
                    {
                        serverIP = serverWindow.ServerIP;
                        posId = serverWindow.PosID;
                    }
                    else
                    {
                        Environment.Exit(0);
                        return;
                    }
                    serverWindow.Close();
                }
                else
                    break;
            }
        }
        //Check and validate the certification of the product
        public static bool RunCertification()
        {
            //Initialize activation helper
            ActiviationHelper.InitEx(POS_TYPE, s =>
            {
                {
                    // Both callbacks run their SQL through the shared DataBase, which
                    // SetupDBConnection must already have set.
                    return DataBase.SelectOneValue(s);
                }
            },
            s =>
            {
                {
                    DataBase.ExecuteQuery(s);
                }
            });
            //Check certification
            ActiviationHelper.TryCert_MiddleEast();
            var check = ActiviationHelper.VerfiyLicense();
            if (check == KeyStatus.GoodKey
                || check == KeyStatus.RegisteredPrevisouly)
            {
                // The license passes only when the key status is GoodKey or RegisteredPrevisouly
                // and this check also returns true; days is not used.
                if (ActiviationHelper.IsHaveProductDaysAndDoExpire(out int days))
                    return true;
            }
            Environment.Exit(0);
            return false;
        }
    }
}

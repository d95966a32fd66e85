/*
 * Watches three order tables through SQL Server change notifications and turns their new rows into
 * queue entries for the display. The constructor enables Service Broker and wires one
 * TableChangeDetector per table; StartDepandency must be called afterwards to start the listener
 * and detectors and, if enabled, preload recent orders. Each insert notification or detector reset
 * reruns a query: OnOrderReady appends ready checks to ServingChecks, OnOrderH appends open checks
 * to InProcessChecks, and OnOrderCancel reports cancelled checks. The first two also record the
 * smallest sale date seen in MinSaleDate, which bounds the cancel query, and each keeps its own
 * mark so later runs read only newer rows.
 */
using DatabaseHelper.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows;

namespace QueueDisplay.Model
{
    class ModelResolver
    {
        /// <summary>
        /// One detector per watched table; each is created and subscribed in the constructor and
        /// begun in StartDepandency.
        /// </summary>
        TableChangeDetector _orderReadyDetector;
        TableChangeDetector _orderHDetector;
        TableChangeDetector _orderCancelDetector;
        /// <summary>
        /// Sale date and check number of the newest open order found by the previous OnOrderH run;
        /// null until that first run, and its presence changes both how many rows OnOrderH selects
        /// and its filter.
        /// </summary>
        private KeyValuePair<int, int>? _lastInProcessInfo;

        /// <summary>
        /// Queues the handlers append to; this class never removes entries from them.
        /// </summary>
        public QDS QueueSystem { get; } = new QDS();

        /// <summary>
        /// Each event fires after a handler run whenever its whole queue is non-empty, even if that
        /// run added nothing.
        /// </summary>
        public event Action OrderReady;
        public event Action OrderInProcess;
        /// <summary>
        /// Carries sale date and check number pairs for the cancelled checks.
        /// </summary>
        public event Action<List<KeyValuePair<string, string>>> OrderCancelled;

        /// <summary>
        /// Highest ORDER_READY.ID already read; -1 means nothing has been read yet, which sends
        /// OnOrderReady into its first-load branch.
        /// </summary>
        int _lastServingRecordID = -1;

        /// <summary>
        /// Smallest sale date among all queued checks, compared after int.Parse; null until a check
        /// is queued, which makes OnOrderCancel return at once.
        /// </summary>
        string MinSaleDate { get; set; }

        public ModelResolver()
        {
            try
            {
                // Service Broker has to be enabled on the database before the detectors can
                // receive change notifications.
                SqlServiceBroker.SetStatus(Program.DataBase, true);

                _orderHDetector = new TableChangeDetector(Program.DataBase, "ORDER_H");
                _orderReadyDetector = new TableChangeDetector(Program.DataBase, "ORDER_READY");
                _orderCancelDetector = new TableChangeDetector(Program.DataBase, "ORDER_CANCEL");

                _orderHDetector.TableChanged += _orderHDetector_TableChanged;
                // On SqlReset the matching handler reruns in normal, not on-load, mode, and the
                // stored marks limit it to rows not yet read.
                _orderHDetector.SqlReset += () => { OnOrderH(false); };

                _orderReadyDetector.TableChanged += _orderReadyDetector_TableChanged;
                _orderReadyDetector.SqlReset += () => { OnOrderReady(false); };

                _orderCancelDetector.TableChanged += _orderCancelDetector_TableChanged;
                _orderCancelDetector.SqlReset += () => { OnOrderCancel(); };
            }
            catch (Exception ex)
            {
                // Any setup failure is shown to the user and ends the process with exit code 0.
                MessageBox.Show(ex.Message);
                Environment.Exit(0);
            }
        }

        public void StartDepandency()
        {
            // The notification listener starts before any detector begins.
            SqlServiceBroker.StartSqlDepandency(Program.DataBase.ConnectionString, null);
            _orderHDetector.Begin();
            _orderReadyDetector.Begin();
            _orderCancelDetector.Begin();
            // Preload runs ready first, in-process second and cancel last, so MinSaleDate is
            // already set by the first two when the cancel query needs it.
            if (Properties.Settings.Default.InsertOldOrderEnable)
            {
                OnOrderReady(true);
                OnOrderH(true);
                OnOrderCancel();
            }

        }

        private void _orderReadyDetector_TableChanged(TableChangeDetector.TableChangedArgs obj)
        {
            // Updates and deletes also raise notifications, but only inserts lead to a new read.
            if (obj.SqlChangeType != SqlNotificationInfo.Insert)
                return;
            OnOrderReady();
        }

        private void _orderHDetector_TableChanged(TableChangeDetector.TableChangedArgs obj)
        {
            if (obj.SqlChangeType != SqlNotificationInfo.Insert)
                return;
            OnOrderH();
        }

        private void _orderCancelDetector_TableChanged(TableChangeDetector.TableChangedArgs obj)
        {
            if (obj.SqlChangeType != SqlNotificationInfo.Insert)
                return;
            OnOrderCancel();
        }

        /// <summary>
        /// Appends ORDER_READY rows not yet read to ServingChecks. MAX(ID) is read before the query
        /// and becomes the new mark. The first call either loads every row registered within
        /// InsertOldOrderPeriod minutes, when preloading, or only the newest row; later calls read
        /// IDs above the old mark up to that maximum, so with mark 40 and MAX(ID) 43 IDs 41 to 43
        /// are read and the mark becomes 43. Business type and table come from the linked sale
        /// header when one exists, else from the order header.
        /// </summary>
        void OnOrderReady(bool onLoad = false)
        {
            try
            {
                DataTable dt = new DataTable();
                int maxRecordID = int.Parse(Program.DataBase.SelectOneValue("SELECT MAX(ID) FROM ORDER_READY"));
                var query = new StringBuilder();
                if (_lastServingRecordID == -1)
                {
                    if (onLoad && Properties.Settings.Default.InsertOldOrderEnable)
                    {
                        query.AppendLine(
                                 "SELECT R.SALEDATE, R.CHECK_NO, R.RegDate, ISNULL(S.BUSI_TYPE, H.BUSI_TYPE) AS BUSI_TYPE ," +
                                 "(SELECT TOP 1 NAME FROM TAB WHERE TAB_CODE = ISNULL(S.TAB_CODE, H.TAB_CODE)) AS TAB_NAME FROM ORDER_READY R ");

                        query.AppendLine(
                            "LEFT JOIN ORDER_H H ON H.SALEDATE = R.SALEDATE AND H.CHECK_NO = R.CHECK_NO");

                        // The join treats CHECK_LINK as sale date followed by check number, the
                        // same split that OnOrderH and GetLastOrderIDs make with LEFT 8 and RIGHT
                        // 5, and joins only sales with empty SALETYPE.
                        query.AppendLine(
                            "LEFT JOIN SALE_H S ON S.CHECK_LINK = R.SALEDATE + R.CHECK_NO AND (SALETYPE IS NULL OR SALETYPE = '')");

                        // The period is in minutes: with 30, rows whose minute difference from now
                        // is below 30 load and older ones do not.
                        query.AppendLine(
                            $"WHERE DATEDIFF( minute ,  R.RegDate , getdate() ) < {Properties.Settings.Default.InsertOldOrderPeriod} ");

                    }
                    else
                    {
                        query.AppendLine(
                        "SELECT TOP 1 R.SALEDATE, R.CHECK_NO, R.RegDate, ISNULL(S.BUSI_TYPE, H.BUSI_TYPE) AS BUSI_TYPE ," +
                        "(SELECT TOP 1 NAME FROM TAB WHERE TAB_CODE = ISNULL(S.TAB_CODE, H.TAB_CODE)) AS TAB_NAME FROM ORDER_READY R ");

                        query.AppendLine(
                            "LEFT JOIN ORDER_H H ON H.SALEDATE = R.SALEDATE AND H.CHECK_NO = R.CHECK_NO");

                        query.AppendLine(
                            "LEFT JOIN SALE_H S ON S.CHECK_LINK = R.SALEDATE + R.CHECK_NO AND (SALETYPE IS NULL OR SALETYPE = '')");

                        // Always-true condition so the business-type clause below can begin with
                        // AND in every branch.
                        query.AppendLine(
                            $"WHERE 1 = 1");
                    }
                }
                else
                {
                    query.AppendLine(
                        "SELECT R.SALEDATE, R.CHECK_NO, R.RegDate, ISNULL(S.BUSI_TYPE, H.BUSI_TYPE) AS BUSI_TYPE ," +
                        "(SELECT TOP 1 NAME FROM TAB WHERE TAB_CODE = ISNULL(S.TAB_CODE, H.TAB_CODE)) AS TAB_NAME FROM ORDER_READY R");

                    query.AppendLine(
                        "LEFT JOIN ORDER_H H ON H.SALEDATE = R.SALEDATE AND H.CHECK_NO = R.CHECK_NO");

                    query.AppendLine(
                        "LEFT JOIN SALE_H S ON S.CHECK_LINK = R.SALEDATE + R.CHECK_NO AND (SALETYPE IS NULL OR SALETYPE = '')");


                    query.AppendLine(
                        $"WHERE ID > {_lastServingRecordID} AND ID <= {maxRecordID} ");
                }

                // Business-type filter: 1 = 0 is false, so each enabled setting ORs in one type
                // letter, and with none enabled no rows come back.
                query.AppendLine("AND (1 = 0");
                if (Properties.Settings.Default.ShowDineIn)
                {
                    query.AppendLine("OR ISNULL(S.BUSI_TYPE, H.BUSI_TYPE) = 'D'");
                }
                if (Properties.Settings.Default.ShowTakeOut)
                {
                    query.AppendLine("OR ISNULL(S.BUSI_TYPE, H.BUSI_TYPE) = 'T'");
                }
                if (Properties.Settings.Default.ShowEatIn)
                {
                    query.AppendLine("OR ISNULL(S.BUSI_TYPE, H.BUSI_TYPE) = 'E'");
                }
                if (Properties.Settings.Default.ShowDelivery)
                {
                    query.AppendLine("OR ISNULL(S.BUSI_TYPE, H.BUSI_TYPE) = 'R'");
                }
                if (Properties.Settings.Default.ShowDriveThru)
                {
                    query.AppendLine("OR ISNULL(S.BUSI_TYPE, H.BUSI_TYPE) = 'C'");
                }
                if (Properties.Settings.Default.ShowCatering)
                {
                    query.AppendLine("OR ISNULL(S.BUSI_TYPE, H.BUSI_TYPE) = 'A'");
                }
                query.AppendLine(")");
                // Newest first, so TOP 1 in the first normal call picks the highest ID and each
                // batch is queued from newest to oldest.
                query.AppendLine("ORDER BY R.ID DESC");
                Program.DataBase.SelectQuery(query.ToString(), ref dt);

                foreach (DataRow item in dt.Rows)
                {
                    var saleDate = item["SALEDATE"].ToString();
                    QueueSystem.ServingChecks.Enqueue(new ServingCheck
                    {
                        PlacedTime = DateTime.Parse(item["RegDate"].ToString()),
                        CheckNo = item["CHECK_NO"].ToString(),
                        SaleDate = saleDate,
                        TableName = item["TAB_NAME"].ToString(),
                        BusiType = item["BUSI_TYPE"].ToString(),
                    });
                    // Sale dates must be numeric text; a non-number throws, skips the mark update
                    // below and ends in the message box.
                    if (MinSaleDate == null || int.Parse(saleDate) < int.Parse(MinSaleDate))
                    {
                        MinSaleDate = saleDate;
                    }
                }
                // The mark moves only after every row is queued, so an exception before this point
                // leaves the same ID range to be read next time.
                _lastServingRecordID = maxRecordID;
                if (QueueSystem.ServingChecks.Count > 0)
                {
                    OrderReady?.Invoke();
                }
            }
            catch (Exception ex)
            {
                // Database errors return silently with the marks unchanged; any other error is
                // shown to the user.
                if (ex is SqlException)
                {
                    return;
                }
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Appends open orders, rows in ORDER_H or in SALE_H with empty SALETYPE that have no
        /// ORDER_READY row yet, to InProcessChecks. GetLastOrderIDs supplies the newest open order
        /// before the query, and that pair, not the rows read, is stored as the mark for the next
        /// call.
        /// </summary>
        void OnOrderH(bool onLoad = false)
        {
            try
            {
                DataTable dt = new DataTable();
                var query = new StringBuilder();

                string[] IDs = GetLastOrderIDs();
                var LastSaleDate = int.Parse(IDs[0]);
                var LastCheckNo = int.Parse(IDs[1]);
                bool onlyNewestCheck = false;
                // With a stored mark and a real newest order: a later sale date reads only the
                // single newest row, for example stored sale date 5 and newest 6, while the same
                // date reads every row above the mark. Without a mark, on load reads all recent
                // rows and any other call only the newest.
                if (_lastInProcessInfo != null && LastCheckNo != 0 && LastSaleDate != 0)
                {
                    if (LastSaleDate > _lastInProcessInfo.Value.Key)
                    {
                        onlyNewestCheck = true;
                    }
                    else
                    {
                        onlyNewestCheck = false;
                    }
                }
                else if (onLoad)
                {
                    onlyNewestCheck = false;
                }
                else
                {
                    onlyNewestCheck = true;
                }
                if (onlyNewestCheck)
                {
                    query.AppendLine("SELECT TOP 1 SALEDATE, CHECK_NO, FIRST_DATE, BUSI_TYPE, (SELECT  TOP 1 NAME FROM TAB WHERE TAB_CODE = A.TAB_CODE) AS TAB_NAME FROM");
                }
                else
                {
                    query.AppendLine("SELECT SALEDATE, CHECK_NO, FIRST_DATE, BUSI_TYPE, (SELECT  TOP 1 NAME FROM TAB WHERE TAB_CODE = A.TAB_CODE) AS TAB_NAME FROM");
                }
                query.AppendLine(@"(");
                query.AppendLine(@" SELECT TAB_CODE, SALEDATE, CHECK_NO, BUSI_TYPE, FIRST_DATE  FROM ORDER_H");
                query.AppendLine(@" UNION ");
                // SALE_H rows get their sale date and check number by splitting CHECK_LINK into
                // its first 8 and last 5 characters.
                query.AppendLine(@" SELECT TAB_CODE, LEFT(CHECK_LINK, 8) AS SALEDATE, RIGHT(CHECK_LINK, 5) AS CHECK_NO, BUSI_TYPE, FIRST_DATE  FROM SALE_H WHERE SALETYPE IS NULL OR SALETYPE = ''");
                query.AppendLine(@") A");
                // Orders already in ORDER_READY count as served and are left out.
                query.AppendLine(@"WHERE NOT EXISTS (SELECT 1 FROM ORDER_READY WHERE SALEDATE = A.SALEDATE AND CHECK_NO = A.CHECK_NO)");

                query.AppendLine("AND (1 = 0");
                if (Properties.Settings.Default.ShowDineIn)
                {
                    query.AppendLine("OR A.BUSI_TYPE = 'D'");
                }
                if (Properties.Settings.Default.ShowTakeOut)
                {
                    query.AppendLine("OR A.BUSI_TYPE = 'T'");
                }
                if (Properties.Settings.Default.ShowEatIn)
                {
                    query.AppendLine("OR A.BUSI_TYPE = 'E'");
                }
                if (Properties.Settings.Default.ShowDelivery)
                {
                    query.AppendLine("OR A.BUSI_TYPE = 'R'");
                }
                if (Properties.Settings.Default.ShowDriveThru)
                {
                    query.AppendLine("OR A.BUSI_TYPE = 'C'");
                }
                if (Properties.Settings.Default.ShowCatering)
                {
                    query.AppendLine("OR A.BUSI_TYPE = 'A'");
                }
                query.AppendLine(")");
                // On load the time window replaces the mark filter; when neither applies, only TOP
                // 1 from onlyNewestCheck limits the rows.
                if (onLoad && Properties.Settings.Default.InsertOldOrderEnable)
                {
                    query.AppendLine($"AND DATEDIFF( minute ,  FIRST_DATE , getdate() ) < {Properties.Settings.Default.InsertOldOrderPeriod} ");
                }
                else if (_lastInProcessInfo != null)
                {
                    // Later calls need a later sale date, or the stored one and a higher check
                    // number. The cast compares numerically, so '00012' counts as above 11.
                    query.AppendLine(
                        $"AND (SALEDATE > '{_lastInProcessInfo.Value.Key}' OR SALEDATE = '{_lastInProcessInfo.Value.Key}' AND CAST(CHECK_NO AS INT) > {_lastInProcessInfo.Value.Value})");
                }

                // Newest first, so TOP 1 returns the latest sale date and highest check number.
                query.AppendLine(@"ORDER BY A.SALEDATE DESC, A.CHECK_NO DESC");



                Program.DataBase.SelectQuery(query.ToString(), ref dt);
                foreach (DataRow item in dt.Rows)
                {
                    var saleDate = item["SALEDATE"].ToString();
                    QueueSystem.InProcessChecks.Enqueue(new InProcessCheck
                    {
                        PlacedTime = DateTime.Parse(item["FIRST_DATE"].ToString()),
                        CheckNo = item["CHECK_NO"].ToString(),
                        SaleDate = saleDate,
                        TableName = item["TAB_NAME"].ToString(),
                        BusiType = item["BUSI_TYPE"].ToString(),
                    });
                    // Same numeric minimum as in OnOrderReady, shared by both queues.
                    if (MinSaleDate == null || int.Parse(saleDate) < int.Parse(MinSaleDate))
                    {
                        MinSaleDate = saleDate;
                    }
                }
                // Stored even when no row was queued, and skipped when an exception occurs above.
                _lastInProcessInfo = new KeyValuePair<int, int>(LastSaleDate, LastCheckNo);
                if (QueueSystem.InProcessChecks.Count > 0)
                {
                    OrderInProcess?.Invoke();
                }
            }
            catch (Exception ex)
            {
                if (ex is SqlException)
                {
                    return;
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reports cancelled checks that have no ORDER_H row left and a sale date at or after
        /// MinSaleDate, grouped so each check appears once. It does nothing until some check is
        /// queued, and raises OrderCancelled only when rows are found; each call reports all
        /// matches again, not only new ones.
        /// </summary>
        private void OnOrderCancel()
        {
            try
            {
                if (MinSaleDate == null)
                {
                    return;
                }
                DataTable dt = new DataTable();
                var query = new StringBuilder();
                query.AppendLine("SELECT COUNT(*), SALEDATE, CHECK_NO from ORDER_CANCEL A ");
                query.AppendLine("WHERE NOT EXISTS (SELECT 1 FROM ORDER_H WHERE SALEDATE = A.SALEDATE AND CHECK_NO = A.CHECK_NO) ");
                // MinSaleDate is compared as a quoted literal, so rows with earlier sale dates are
                // never reported.
                query.AppendLine($"	  AND SALEDATE >= '{MinSaleDate}' ");
                query.AppendLine("group by SALEDATE, CHECK_NO");
                Program.DataBase.SelectQuery(query.ToString(), ref dt);
                if (dt.Rows.Count > 0)
                {
                    var checks = new List<KeyValuePair<string, string>>();
                    foreach (DataRow row in dt.Rows)
                    {
                        checks.Add(new KeyValuePair<string, string>(row["SALEDATE"].ToString(), row["CHECK_NO"].ToString()));
                    }
                    OrderCancelled?.Invoke(checks);
                }

            }
            catch (Exception ex)
            {
                if (ex is SqlException)
                {
                    return;
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns, as strings, the sale date and check number of the newest order not yet in
        /// ORDER_READY, leaving out business type R and without the SALETYPE and settings filters
        /// that OnOrderH applies. When none exists or the query fails it returns "0" and "0", which
        /// OnOrderH treats as no newest order.
        /// </summary>
        private string[] GetLastOrderIDs()
        {
            try
            {
                DataTable dt = new DataTable();
                var query = new StringBuilder();
                query.AppendLine("SELECT TOP 1 SALEDATE, CHECK_NO FROM");
                query.AppendLine(@"(");
                query.AppendLine(@"SELECT SALEDATE, CHECK_NO, BUSI_TYPE FROM ORDER_H");
                query.AppendLine(@"UNION ");
                query.AppendLine(@"SELECT LEFT(CHECK_LINK, 8) AS SALEDATE, RIGHT(CHECK_LINK, 5) AS CHECK_NO, BUSI_TYPE FROM SALE_H");
                query.AppendLine(@") A");
                query.AppendLine(@"WHERE NOT EXISTS (SELECT 1 FROM ORDER_READY WHERE SALEDATE = A.SALEDATE AND CHECK_NO = A.CHECK_NO)");
                query.AppendLine(@" AND A.BUSI_TYPE <> 'R'");
                query.AppendLine(@"ORDER BY SALEDATE DESC, CHECK_NO DESC");
                Program.DataBase.SelectQuery(query.ToString(), ref dt);

                if (dt.Rows.Count > 0)
                {
                    var LastSaleDate = dt.Rows[0][0].ToString();
                    var LastCheckNo = dt.Rows[0][1].ToString();
                    return new string[] { LastSaleDate, LastCheckNo };
                }
                else
                {
                    return new string[] { "0", "0" };
                }



            }
            catch
            {
                return new string[] { "0", "0" };
            }

        }
    }

    internal class QDS
    {
        public Queue<ServingCheck> ServingChecks { get; set; } = new Queue<ServingCheck>();
        public Queue<InProcessCheck> InProcessChecks { get; set; } = new Queue<InProcessCheck>();
        public string BackgroundPath { get; set; }
        public string Video1Path { get; set; }
        public string Video2Path { get; set; }
        public string Video3Path { get; set; }
    }
}

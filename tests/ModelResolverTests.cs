/*
 * Checks that QueueDisplay's ModelResolver, reached through the extern alias QueueReads, queues
 * each new order as in process. Each test empties the queue tables, points the aliased Program at
 * the local database, starts change detection and waits until the order table is listened on.
 * PlaceOrder then inserts a row, waits for OrderInProcess and drains the in-process queue into a
 * comma-joined "saleDate/checkNo" string.
 */
extern alias QueueReads;
using System.Linq;
using System.Threading;
using Xunit;
using Reads = QueueReads::QueueDisplay;

namespace Tests
{
    /// <summary>
    /// QueueDisplay's ModelResolver, built without WPF, on the queue tables of the stand-in database.
    /// </summary>
    public class ModelResolverTests
    {
        /// <summary>
        /// Set by the OrderInProcess handler; an AutoResetEvent resets after releasing one wait, so
        /// each PlaceOrder consumes one signal.
        /// </summary>
        private readonly AutoResetEvent _inProcess = new AutoResetEvent(false);
        private readonly Reads.Model.ModelResolver _resolver;

        public ModelResolverTests()
        {
            // Emptying these tables keeps rows from earlier tests out of what the resolver reads.
            UpgradeTests.Query("DELETE FROM ORDER_H; DELETE FROM SALE_H; DELETE FROM ORDER_READY; DELETE FROM ORDER_CANCEL");
            Reads.Program.DataBase = new DatabaseHelper.Database("127.0.0.1", global::QueueDisplay.Program.DB,
                global::QueueDisplay.Program.USERNAME, global::QueueDisplay.Program.PASSWORD);
            _resolver = new Reads.Model.ModelResolver();
            _resolver.OrderInProcess += () => _inProcess.Set();
            _resolver.StartDepandency();
            // The detector reports only the inserts made once its connection listens.
            for (int i = 0; i < 100 && (long)UpgradeTests.Query("SELECT COUNT(*) FROM pg_stat_activity WHERE query = 'LISTEN order_h'") == 0; i++)
            {
                // At most 100 polls 100 ms apart, about ten seconds, after which setup goes on
                // even if no LISTEN was seen.
                Thread.Sleep(100);
            }
        }

        private string PlaceOrder(string saleDate, string checkNo)
        {
            UpgradeTests.Query("INSERT INTO ORDER_H (SALEDATE, CHECK_NO, BUSI_TYPE, FIRST_DATE) VALUES (@p0, @p1, 'T', LOCALTIMESTAMP)", saleDate, checkNo);
            // After 10000 ms without a signal, WaitOne returns and the queue is compared as it
            // stands.
            _inProcess.WaitOne(10000);
            Assert.Null(QueueReads::System.Windows.MessageBox.LastMessage);
            var checks = _resolver.QueueSystem.InProcessChecks;
            // Count is read once for Range, so exactly that many checks are dequeued; one queued
            // check gives "20261213/00011", two are joined by a comma.
            return string.Join(",", Enumerable.Range(0, checks.Count).Select(i => checks.Dequeue()).Select(c => c.SaleDate + "/" + c.CheckNo));
        }

        [Fact]
        public void EachNewOrderIsEnqueuedAsInProcessAlsoOnTheFirstOfANewSaleDate()
        {
            Assert.Equal("20261213/00011", PlaceOrder("20261213", "00011"));
            Assert.Equal("20261213/00012", PlaceOrder("20261213", "00012"));
            // An order on a new sale date must still yield its own in-process check after orders
            // of the previous date.
            Assert.Equal("20261214/00001", PlaceOrder("20261214", "00001"));
        }
    }
}

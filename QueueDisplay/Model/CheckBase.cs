/*
 * Holds one check's display data and raises PropertyChanged from every setter so bound views
 * refresh. Text is computed from BusiType, TableName, CheckNo and a settings flag, but none of
 * those setters raises "Text", so callers must call UpdateBinding after changing them or the
 * setting.
 */
using System;
using System.ComponentModel;

namespace QueueDisplay.Model
{
    public class CheckBase : INotifyPropertyChanged
    {


        private DateTime _placedTime;
        private string busiType;
        private string tableName;
        private string saleDate;
        private string checkNo;
        private TimeSpan _elapsedTime;
        

        public DateTime PlacedTime
        {
            get
            {
                return _placedTime;
            }
            set
            {
                // Setters raise the event even when the new value equals the old one.
                _placedTime = value;
                RaisePropertyChangedEvent("PlacedTime");
            }
        }
        public string BusiType
        {
            get
            {
                return busiType;
            }
            set
            {
                busiType = value;
                RaisePropertyChangedEvent("BusiType");
            }
        }
        public string TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                tableName = value;
                RaisePropertyChangedEvent("TableName");
            }
        }
        public string SaleDate
        {
            get
            {
                return saleDate;
            }
            set
            {
                saleDate = value;
                RaisePropertyChangedEvent("SaleDate");
            }
        }
        public string CheckNo
        {
            get
            {
                return checkNo;
            }
            set
            {
                checkNo = value;
                RaisePropertyChangedEvent("CheckNo");
            }
        }
        public TimeSpan ElapsedTime
        {
            get
            {
                return _elapsedTime;
            }
            set
            {
                _elapsedTime = value;
                RaisePropertyChangedEvent("ElapsedTime");
            }
        }

        /// <summary>
        /// Shows TableName only when BusiType is exactly "D" (case-sensitive) and TableNameInstead
        /// is true; for example, BusiType "d" or a false flag shows CheckNo.
        /// </summary>
        public string Text => ((BusiType == "D") && Properties.Settings.Default.TableNameInstead) ? TableName : CheckNo;

        /// <summary>
        /// This is the only place that signals Text changed.
        /// </summary>
        public void UpdateBinding()
        {
            RaisePropertyChangedEvent("Text");
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names are passed as string literals, so renaming a property needs the matching literal
        /// changed too; with no subscribers the call does nothing.
        /// </summary>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}

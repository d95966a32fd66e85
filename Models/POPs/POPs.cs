/*
 * Declares shared types in the POPs namespace: two enums and TABLEINFO, a mutable struct holding
 * one check's identifiers, discount, surcharge, delivery, tax, totals, customer, pager, gift card,
 * point and tip values. TABLEINFO is a value type, so assigning or passing it copies its fields,
 * and edits to a copy don't reach the original. Its two SortedList fields are references, so
 * copies share those lists.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Net.Mail;
using C1.Win.C1FlexGrid;
using TextReader = System.IO.TextReader;
using FileMode = System.IO.FileMode;
using FileStream = System.IO.FileStream;
using Models.Enum;

namespace POPs {
    /// <summary>
    /// Member order sets the underlying values, starting with Pending at 0.
    /// </summary>
    public enum StatusEnum { Pending, InProcess, Rejected, Departured, Complated, NotFound, Arival };
    public enum BILLPRINTOPT { PRINTEACH, PRINTFINAL }
    public  struct TABLEINFO
    {
        public string tablename;
		public string serviceProvider;
		public string branch;
        /// <summary>
        /// In a default TABLEINFO this is Self, the enum's zero member.
        /// </summary>
        public SourceTypeEnum sourceType;
		public string numguest;
        public string strprocess;
        public string tablecode;
        public string check_num;
        public string saledate;
        public double dcprice;
        public double dccdprice;
        public double dcrate;
        public string dc_ratebas;
        public double dcall;
        public bool dcedit;
        public bool pagerEdit;

        public double dSurcharge_Rate;
        public double dSurcharge;
        public double dSurcharge_Tax;
        public string strSurcharge_Rate_Bas;
        public bool bSurchargeEdit;

        public double dDelCharge;
		public double dDelChargeTax;
        public double dDeliveryComp;

        /// <summary>
        /// Both lists are null in a default TABLEINFO and must be created before use; they map
        /// string keys to double amounts.
        /// </summary>
        public SortedList<string, double> slstSurchargeTaxs;
        public SortedList<string, double> slstDeliveryChargeTax;

        public double Tax;

        public double Tax1;
        public double Tax2;
        public double Tax3;

        public double SubTotal;
        public double TotalAmount;
        public string EmpName;

        public string CustomerName;
        public string CustomerPhone;

        public string PagerNo;

        public string GiftCardNo;
        public double GiftReAMT;
        public double GiftBalance;
        public bool GiftSaletype;


        public double RemainPoint;
        public string PointCustCode;

        public double TipAmt;
        public string TablePagerNo;
        public string TablePagerLabel;
        public string EmpCode;
        public bool IsFromSelCheck;

        public string CustomerEmail;
        public string DiscountBy;
        public string Copoun;
        public string CarNumber;

        public bool SizeEdit;

    }
}

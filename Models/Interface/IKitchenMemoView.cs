/*
 * Defines the view side of a kitchen memo screen. The view exposes its start path and page base
 * value. It raises events for user actions such as group and memo clicks, paging, clearing and
 * deletion. It receives data through its Load and Set methods, and ShowForm returns a Windows
 * Forms DialogResult.
 */
using System;
using System.Collections.Generic;
using Models.KitchenMemo;
using System.Drawing;
using System.Windows.Forms;

namespace Models.Interface
{
    public interface IKitchenMemoView
    {
        string GetStartAppPath { get; }
        int GetKG_PAGE_BASE { get; }
        event EventHandler<EventArgs> EventFormLoad;
        event EventHandler<EventArgs> EventCustomerInput;
        event EventHandler<EventArgs> EventAllShow;
        event EventHandler<EventArgs> EventClear;
        event EventHandler<EventClickKitchenMemoGroupArgs> EventClickKitchenMemoGroup;
        /// <summary>
        /// This event alone uses BoolEventHandler, so whatever raises it reads a bool back from the
        /// handler.
        /// </summary>
        event BoolEventHandler<EventClickKitchenMemoArgs> EventClickKitchenMemo;
        event EventHandler<EventChangeOrderArgs> EventChangeOrderList;
        event EventHandler<EventArgs> EventKitchenGroupNextPage;
        event EventHandler<EventArgs> EventKitchenGroupPrePage;
        event EventHandler<EventClickKitchenMemoArgs> EventDeleteKitchenMemo;

        void SetTitle(string itemName, Image img);
        void LoadKitchenMemoGroup(List<KitchenMemoGroup> groups, int page);
        void LoadKitchenMemo(KitchenMemoGroup group);
        void SetKitchenMemoAndGroup(KitchenMemoGroup group);
        void LoadGridKitchenMemo(BaseKitchenMemoObject menu);
        void LoadGridOrder(OrderList ordList);
        void LoadKitchenMemoGroupCount(BaseKitchenMemoObject memuItem);
        DialogResult ShowForm();
        void CloseForm();
    }
}

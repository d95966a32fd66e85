using System;

namespace Models.KitchenMemo
{
    /// <summary>
    /// A kitchen memo that can be added to or removed from an order item.
    /// </summary>
    public class KitchenMemos
    {
    }

    /// <summary>
    /// A group of kitchen memos, shown one page at a time.
    /// </summary>
    public class KitchenMemoGroup
    {
    }

    /// <summary>
    /// The object whose kitchen memos are shown in the memo grid.
    /// </summary>
    public class BaseKitchenMemoObject
    {
    }

    /// <summary>
    /// The order lines shown in the order grid.
    /// </summary>
    public class OrderList
    {
    }

    public class EventClickKitchenMemoGroupArgs : EventArgs
    {
    }

    public class EventClickKitchenMemoArgs : EventArgs
    {
    }

    public class EventChangeOrderArgs : EventArgs
    {
    }
}

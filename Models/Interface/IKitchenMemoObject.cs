/*
 * Contract for objects that take and drop kitchen memos, removing by memo instance, by code, or
 * through a parameterless overload.
 */
using Models.KitchenMemo;

namespace Models.Interface
{
    public interface IKitchenMemoObject
    {
        bool IsAddKitchenMemo { get; }
        bool AddKitchenMemo(KitchenMemos memo);
        bool RemoveKitchenMemo(KitchenMemos memo);
        bool RemoveKitchenMemo(string mCode);
        void RemoveKitchenMemo();
    }
}

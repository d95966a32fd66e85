/*
 * Contract for reading kitchen memo groups, either all of them or for one item code, with or
 * without their memos.
 */
using System.Collections.Generic;
using Models.KitchenMemo;

namespace Models.Interface
{
    public interface IKitchenMemoService
    {
        List<KitchenMemoGroup> GetKitchenMemoGroup(bool isIncludeMemos);
        List<KitchenMemoGroup> GetKitchenMemoGroup(string itemCode, bool isIncludeMemos);
        bool IsExistsItemKitchenMemo(string itemCode);
    }
}

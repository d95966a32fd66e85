/*
 * Enumerates sub-process kinds; None is the zero value and so the default.
 */
namespace Models.KitchenMemo
{
    public enum SubProcessType
    {
        None,
        Modifier,
        SubMenu
    }
}

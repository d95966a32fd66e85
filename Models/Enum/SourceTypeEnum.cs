/*
 * Lists the kinds of source; Self is the zero value and so the default.
 */
namespace Models.Enum
{
    public enum SourceTypeEnum
    {
        Self,
        CallCenterServer,
        FromCallCenterServer,
        FromPOPsCloud,
        FromPOPsWPlusCounter,
        FromMyPOPs,
        FromPOPsWPlusWaiter,
    }
}

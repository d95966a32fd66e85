// Stand-in for the licence service's activation helper (not in this repository). It always
// refuses: there is no good key and no product days, as on an unlicensed install.
using System;

namespace POPsMiddleEast_Certify.Helper
{
    public enum KeyStatus
    {
        NoKey,
        GoodKey,
        RegisteredPrevisouly
    }

    public static class ActiviationHelper
    {
        public static void InitEx(int posType, Func<string, string> selectOneValue, Action<string> executeQuery)
        {
        }

        public static void TryCert_MiddleEast()
        {
        }

        public static KeyStatus VerfiyLicense()
        {
            return KeyStatus.NoKey;
        }

        public static bool IsHaveProductDaysAndDoExpire(out int days)
        {
            days = 0;
            return false;
        }
    }
}

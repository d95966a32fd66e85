// Stand-in for the licence service's client (not in this repository). The service decides whether
// a product key may upgrade; this stand-in always refuses, whatever the key.
using POPsAuthService.Models;

namespace POPsMiddleEast_Certify.Helper
{
    public static class REST_Helper
    {
        public static CanUpgradeResult CanUpgrade(POPsData data)
        {
            return new CanUpgradeResult();
        }
    }
}

namespace POPsAuthService.Models
{
    /// <summary>
    /// The request sent to the licence service.
    /// </summary>
    public class POPsData
    {
        public string productKey { get; set; }
    }

    /// <summary>
    /// The licence service's answer: Pass is false from this stand-in.
    /// </summary>
    public class CanUpgradeResult
    {
        public bool Pass { get; private set; }
    }
}

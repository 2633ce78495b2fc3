// Licence stand-ins: this machine holds no registration, the certify key never passes and the
// licence server always refuses. Nothing here can be made to pass.
using System.Net;
using POPsAuthService.Models;

namespace POPsMiddleEast_Certify
{
    public enum KeyStatus { Pos, OrderMonitorForClinet }

    public class RegInfo
    {
        public string Product_Key { get; set; }
        public KeyStatus Type { get; set; }
    }
}

namespace POPsMiddleEast_Certify.Helper
{
    public static class ActiviationHelper
    {
        /// <summary>No registration is held here: always null.</summary>
        public static RegInfo GetInfo()
        {
            return null;
        }

        public static string ConvertPOSTypeToLicenseFor(PosTypeEnum? posType)
        {
            return posType?.ToString();
        }
    }

    public static class CertifyKeyHelper
    {
        public static bool IsCertifyKeyValid(string certifyNumber, string name, string code, string deviceNumber, string productKey, string licenseFor)
        {
            return false;
        }
    }

    public class RestResult
    {
        public bool Pass { get; set; }
    }

    /// <summary>The licence server: it always refuses.</summary>
    public static class REST_Helper
    {
        public static IPEndPoint GetSignalREndPoint()
        {
            return new IPEndPoint(IPAddress.Loopback, 5000);
        }

        public static RestResult IsbBranchExists(POPsData data)
        {
            return new RestResult { Pass = false };
        }

        public static POPsData GetInfoByKey(string productKey)
        {
            return new POPsData { productKey = productKey };
        }
    }
}

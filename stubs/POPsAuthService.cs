// Plain stand-ins for the maker's licence service models: only the members this library uses.
namespace POPsAuthService.Models
{
    public enum PosTypeEnum { WaiterPad, ManagementPad, ManagementMobile }

    public class POPsData
    {
        public string productKey { get; set; }
        public string deviceNumber { get; set; }
    }
}

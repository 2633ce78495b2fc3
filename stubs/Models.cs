// Plain stand-ins for the maker's order models: only the members that this library reads.
namespace Models
{
    public class Order
    {
    }
}

namespace Models.AdapterExtend.POPs
{
    public class StatusOrder
    {
        public string RemoteSaleDate { get; set; }
        public string RemoteCheckNo { get; set; }
    }
}

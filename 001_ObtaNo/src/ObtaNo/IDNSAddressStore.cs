/*
 * Interface for adding, removing and listing the IP addresses kept in a store.
 */
using System.Net;

namespace ObtaNo
{
    public interface IDNSAddressStore
    {
        void addAddress(IPAddress address);
        void removeAddress(IPAddress address);
        IPAddress[] getAddresses();
    }
}

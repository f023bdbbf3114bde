/*
 * Interface for an operation that runs through Execute and raises DiscoveryComplete with a list of
 * devices.
 */
namespace ObtaNo.Discovery
{
    public interface IDiscoveryOperation
    {
        event DiscoveryCompleteEvent DiscoveryComplete;

        void Execute();
    }
}

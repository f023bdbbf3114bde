/*
 * Interface holding a settable array of TouchState values and a reset method.
 */
namespace ObtaNo.Devices
{
    public interface ITouchManager
    {
        TouchState[] touches { get; set; }
        void reset();
    }
}

/*
 * Declares two touch event delegates taking TouchChangedEventArgs, and a TouchPhase enum numbered
 * 1 to 5 with no zero member.
 */
namespace ObtaNo.Devices {
    public delegate void TouchChangedEventHandler(object sender, TouchChangedEventArgs e);

    public delegate void TouchReceivedEventHandler(object sender, TouchChangedEventArgs e);

    public enum TouchPhase
    {
        Began = 1,

        Moved = 2,

        Stationary = 3,

        Ended = 4,

        Cancelled = 5
    }

}

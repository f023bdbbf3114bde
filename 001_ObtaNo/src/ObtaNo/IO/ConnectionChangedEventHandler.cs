/*
 * Event handler delegate taking a sender and ConnectionChangedEventArgs.
 */
namespace ObtaNo.IO
{
    public delegate void ConnectionChangedEventHandler(object sender, ConnectionChangedEventArgs e);
}

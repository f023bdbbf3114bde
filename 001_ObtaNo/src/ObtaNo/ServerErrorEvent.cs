/*
 * Delegate taking an ObtaNoException; ObtaNo.IO declares one with the same signature.
 */
namespace ObtaNo
{
    public delegate void ServerErrorEvent(ObtaNoException exception);

}

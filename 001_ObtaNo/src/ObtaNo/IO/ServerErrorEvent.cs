/*
 * Delegate in ObtaNo.IO taking an ObtaNoException; ObtaNo declares one with the same signature.
 */
namespace ObtaNo.IO
{
    public delegate void ServerErrorEvent(ObtaNoException exception);
}

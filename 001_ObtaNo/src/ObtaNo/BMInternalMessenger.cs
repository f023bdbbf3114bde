/*
 * Interface exposing one event that passes a sender, a message id and any number of parameters.
 */
namespace ObtaNo
{
    public delegate void BMInternalMessageEvent(BMInternalMessenger sender, string messageId, params object[] parameters);

    public interface BMInternalMessenger
    {
        event BMInternalMessageEvent BMInternalMessage;
    }
}

/*
 * Logger contract with four levels (Info, Debug, Warn and Error), each with a bare overload, a
 * message overload and a message-plus-parameters overload for format placeholders such as {0},
 * plus Print, which takes a prefix.
 */
namespace ObtaNo.Util.Logging
{
    public interface ILogger
    {
        void Info();
        void Info(string message);
        void Info(string message, params object[] paramsList);

        void Debug();
        void Debug(string message);
        void Debug(string message, params object[] paramsList);

        void Warn();
        void Warn(string message);
        void Warn(string message, params object[] paramsList);

        void Error();
        void Error(string message);
        void Error(string message, params object[] paramsList);

        void Print(string prefix, string message, object[] paramsList);
    }
}

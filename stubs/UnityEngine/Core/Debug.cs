// Stand-in for the engine's Debug and LogType (engine not available here): log lines go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the message to that object in
        /// the console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            EngineHost.Exceptions.Add(exception);
            Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        // Nothing is drawn: there is no screen.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        private static void Write(LogType type, object message)
        {
            // Plain Log messages reach log handlers with an empty stack trace here, while Unity
            // passes one by default.
            string stack = type == LogType.Log ? "" : Environment.StackTrace;
            Emit(type, message == null ? "Null" : message.ToString(), stack);
        }

        private static void Emit(LogType type, string text, string stackTrace)
        {
            if (EngineHost.LogToConsole)
            {
                if (type == LogType.Log) Console.WriteLine(text);
                else Console.Error.WriteLine(type + ": " + text);
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}

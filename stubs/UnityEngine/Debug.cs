// Stand-in for Unity's UnityEngine.Debug and ILogger: messages go to the console; errors are also kept in EngineHost.Errors.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }

        public static ILogger logger { get; } = new Logger();

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Error || type == LogType.Exception) EngineHost.Errors.Add(text);
            if (!logger.logEnabled) return;
            // Plain logs print only when EngineHost.LogToConsole is set; Unity sends every log
            // type to its console.
            if (type == LogType.Log) { if (EngineHost.LogToConsole) Console.Out.WriteLine(text); }
            else Console.Error.WriteLine(type + ": " + text);
        }
    }
}

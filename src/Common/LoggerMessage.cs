/*
 * Turns messages into log lines and writes them to a fixed file name inside the given folder. Each
 * public method builds the title "class : method - message" and pairs it with a category and
 * level: Trace/Information, Trace/Error or Exception/Critical. LogEntry joins these into one line,
 * which is handed to LogFileManager.
 */
using System;
using System.IO;

namespace ConfiguradorDalriren.Common
{
    /// <summary>
    /// Clase par lanzar eventos al log
    /// </summary>
    public class LoggerMessage
    {
        static string LOGNAME = "installConfig_FP.log";

        public static void loggerInfo(string pathlog, string methodName, String msg, string className)
        {
            string log = getlog(string.Format("{0} : {1} - {2}", className, methodName, msg), "Trace", "Information");
            logWrite(Path.Combine(pathlog, LOGNAME), log);
        }

        public static void loggerError(string pathlog, string methodName, String msg, string className)
        {
            string log = getlog(string.Format("{0} : {1} - {2}", className, methodName, msg), "Trace", "Error");
            logWrite(Path.Combine(pathlog, LOGNAME), log);
        }

        public static void loggerCritical(string pathlog, string methodName, String msg, string className)
        {
            string log = getlog(string.Format("{0} : {1} - {2}", className, methodName, msg), "Exception", "Critical");
            logWrite(Path.Combine(pathlog, LOGNAME), log);
        }

        /// <summary>
        /// Write failures are caught and discarded, so a log that cannot be written does not
        /// interrupt the caller.
        /// </summary>
        private static void logWrite(string pathfilelog, string log)
        {
            try
            {
                LogFileManager.WriteIntoLogFile(pathfilelog, log);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// For example, title "A : B - ok" with Trace and Information gives "Trace, Information, A
        /// : B - ok".
        /// </summary>
        private static string getlog(string title, string category, string traceEventType)
        {
            LogEntry le = new LogEntry();
            le.category = category;
            le.traceEventType = traceEventType;
            le.title = title;

            return le.ToString();
        }
    }
}

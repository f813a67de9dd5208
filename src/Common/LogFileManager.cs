/*
 * Appends entries framed by dashed lines and stamped with the time to a log file, through one
 * static writer shared by every caller in the process. The writer is opened on the first call and
 * kept open, so later calls write to that first file whatever path they pass.
 */
using System;
using System.IO;

namespace ConfiguradorDalriren.Common
{
    public class LogFileManager
    {
        private static StreamWriter logStreamWriter = null;

        public static void WriteIntoLogFile(string pathLogFile, string logString)
        {
            string separatorBefore = "----------------------------------------" + Environment.NewLine;
            string separatorAfter = Environment.NewLine + "----------------------------------------";

            if (logStreamWriter == null)
            {
                // FileShare.None keeps other handles off the file while it is open, and seeking to
                // the end adds new text after the existing content.
                FileStream fileStream = new FileStream(pathLogFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                fileStream.Seek(0, SeekOrigin.End);
                logStreamWriter = new StreamWriter(fileStream);
            }

            logStreamWriter.WriteLine(separatorBefore + DateTime.Now.ToString() + " " + logString + separatorAfter);
            logStreamWriter.Flush();
        }
    }
}

/*
 * Appends lines to a log file, opening and closing it on every call so each entry reaches disk at
 * once. Begin marks a new run with a blank line, a separator and the local start time.
 */
using System;
using System.IO;

namespace importer
{
    public class RALRETRALog
    {
        public static void WriteToLog(string logFile, string msg)
        {
            using (StreamWriter w = File.AppendText(logFile))
            {
                w.WriteLine(msg);
            }
        }
        public static void Begin(string logFile)
        {
            using (StreamWriter w = File.AppendText(logFile))
            {
                w.WriteLine();
                w.WriteLine("###########################################################################");
                w.WriteLine(string.Format("Service Started @ {0} {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString()));
            }
        }
    }
}

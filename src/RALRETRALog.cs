/*
 * Appends text to a log file and creates the file when it is missing. Begin writes a blank line, a
 * separator and a start timestamp, and WriteToLog appends one message per call, closing the file
 * each time.
 */
using System;
using System.IO;

namespace importer
{
	public class RALRETRALog
	{
		public static void WriteToLog(string logFile, string msg)
		{
			using (StreamWriter log = File.AppendText(logFile))
			{
				log.WriteLine(msg);
			}
		}

		public static void Begin(string logFile)
		{
			using (StreamWriter log = File.AppendText(logFile))
			{
				log.WriteLine();
				log.WriteLine("###########################################################################");
				log.WriteLine(string.Format("Service Started @ {0} {1}", System.DateTime.Now.ToShortDateString(), System.DateTime.Now.ToLongTimeString()));
			}
		}
	}
}

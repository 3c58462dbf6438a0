/*
 * Holds process-wide state for the importer and a date parser for printout text. The settings-file
 * constructor picks a storage folder from the operating system and the given names, then loads
 * <name>.json from that folder into the static Settings, so constructing one Global sets
 * StorageDir and Settings for every other class. ServiceUrl chooses a service address by the first
 * program argument. DateFormatter turns text such as "05MAR2023 14:30:00" into a DateTime: it
 * swaps the month word for a pipe, rebuilds the text as year-month-day and parses it, with or
 * without a time part.
 */
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;

namespace importer
{
    public class Global
    {
        /// <summary>
        /// Static backing fields, shared by all Global instances and written through the public
        /// setters, which the settings-file constructor uses.
        /// </summary>
        static Settings _settings;
        static string _storageDir;
        public static string StorageDir { get => _storageDir; set => _storageDir = value; }
        public static Settings Settings { get => _settings; set => _settings = value; }
        /// <summary>
        /// Read on each access, so it follows Program.Args at that moment; a first argument other
        /// than the two names gives an empty string, and Args with no first element throws.
        /// </summary>
        public static string ServiceUrl
        {
            get
            {
                // RALRETRAImport.ServiceUrl is filled by RALRETRAImport.BuildDefaults or its own
                // setter; until then this branch returns null.
                if (Program.Args[0] == "pelleno") return RALRETRAImport.ServiceUrl;
                else if (Program.Args[0] == "rallebex") return PDAImport.ServiceUrl;
                else return string.Empty;
            }
        }
        /// <summary>
        /// Leaves StorageDir and Settings as they are; only the array constructor fills them.
        /// </summary>
        public Global()
        {
        }

        /// <summary>
        /// settingsFile[0] names both the folder and the JSON file; on macOS and Linux
        /// settingsFile[1] is the home folder name, so those platforms need two elements and
        /// Windows needs one. With {"imp", "user"} on Linux the file read is
        /// /home/user/imp/store/imp.json.
        /// </summary>
        public Global(string[] settingsFile)
        {
            if (IsWindows())
            {
                // Built with forward slashes and then converted, so {"imp"} gives C:\imp\store\
                // with a trailing separator.
                StorageDir = string.Format("C:/{0}/store/", settingsFile[0]).Replace("/", "\\");
            }
            else if (IsMacOS())
            {
                StorageDir = string.Format("/Users/{0}/{1}/store/", settingsFile[1], settingsFile[0]);
            }
            else if (IsLinux())
            {
                StorageDir = string.Format("/home/{0}/{1}/store/", settingsFile[1], settingsFile[0]);
            }
            else
            {
                // Reached on any platform other than the three checked, before Settings is
                // touched.
                throw new Exception("OS cannot be detected.");
            }
            // Replaced by the deserialized object two steps later; if reading the file throws,
            // Settings keeps this empty instance.
            Settings = new Settings();
            // Path.Combine adds no separator here because StorageDir already ends with one.
            string json_path = Path.Combine(StorageDir, String.Format("{0}.json", settingsFile[0]));
            // A missing folder or file throws from File.ReadAllText, and the exception leaves the
            // constructor.
            string jsonread = File.ReadAllText(json_path);
            // Json.NET maps the JSON onto Settings by property name; a file holding only null sets
            // Settings to null.
            Settings = JsonConvert.DeserializeObject<Settings>(jsonread);
        }

        /// <summary>
        /// Each check asks the runtime for the current platform; the constructor tests them in the
        /// order Windows, macOS, Linux.
        /// </summary>
        public static bool IsWindows() => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        public static bool IsMacOS() => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        public static bool IsLinux() => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        /// <summary>
        /// d must hold a day, a month word and a four-digit year in that order, with the year
        /// directly after the month word; with hastime true it must also hold a colon-separated
        /// time. Month words are tested in a fixed order and the first one found in d wins.
        /// </summary>
        public static DateTime DateFormatter(string d, bool hastime = true)
        {
            // m is the two-digit month, t the day text before the month word, x the four
            // characters after it and ret the time text; each branch sets all four.
            string m, t, x, ret;
            DateTime result = new DateTime();

            if (d.IndexOf("JAN") != -1)
            {
                m = "01";
                // The month word becomes a single pipe so the day and year can be cut at its
                // index: "05JAN2023 14:30:00" becomes "05|2023 14:30:00".
                d = d.Replace("JAN", "|");
                // Everything before the pipe is the day, here "05"; any other text before the
                // month word stays in t and goes on to DateTime.Parse.
                t = d.Substring(0, d.IndexOf("|"));
                // Exactly four characters after the pipe, here "2023"; fewer than four left after
                // it throws ArgumentOutOfRangeException.
                x = d.Substring(d.IndexOf("|") + 1, 4);
                // The time starts two characters before the first colon, so a two-digit hour is
                // kept whole, and runs to the end. "05|2023 14:30:00" gives "14:30:00" and
                // "05|2023 9:30:00" gives " 9:30:00". With hastime true and no colon, the start is
                // -3 and Substring throws.
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                // Rebuilt as year-month-day, here "2023-01-05 14:30:00", or "2023-01-05
                // 00:00:00.000" when hastime is false; DateTime.Parse throws FormatException if
                // the pieces do not form a date.
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("FEB") != -1)
            {
                m = "02";
                d = d.Replace("FEB", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("MARCH") != -1)
            {
                // MARCH is tested before MAR: with MAR first, "05MARCH2023" would become
                // "05|CH2023" and the year cut would give "CH20". APRIL, JUNE, JULY and SEPT are
                // likewise tested ahead of their short forms.
                m = "03";
                d = d.Replace("MARCH", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("MAR") != -1)
            {
                m = "03";
                d = d.Replace("MAR", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("APRIL") != -1)
            {
                m = "04";
                d = d.Replace("APRIL", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("APR") != -1)
            {
                m = "04";
                d = d.Replace("APR", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("MAY") != -1)
            {
                m = "05";
                d = d.Replace("MAY", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }

            else if (d.IndexOf("JUNE") != -1)
            {
                m = "06";
                d = d.Replace("JUNE", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("JUN") != -1)
            {
                m = "06";
                d = d.Replace("JUN", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("JULY") != -1)
            {
                m = "07";
                d = d.Replace("JULY", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("JUL") != -1)
            {
                m = "07";
                d = d.Replace("JUL", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
                }
            else if (d.IndexOf("AUG") != -1)
            {
                m = "08";
                d = d.Replace("AUG", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }

            else if (d.IndexOf("SEPT") != -1)
            {
                m = "09";
                d = d.Replace("SEPT", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("SEP") != -1)
            {
                m = "09";
                d = d.Replace("SEP", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("OCT") != -1)
            {
                m = "10";
                d = d.Replace("OCT", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("0CT") != -1)
            {
                // Matches the month written with a digit zero in place of the letter O:
                // "050CT2023" becomes "05|2023". Tested only after "OCT" is not found.
                m = "10";
                d = d.Replace("0CT", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else if (d.IndexOf("NOV") != -1)
            {
                m = "11";
                d = d.Replace("NOV", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            else // DEC
            {
                // Any text matching none of the earlier words ends here; only "DEC" is replaced,
                // so other text leaves no pipe and the next Substring gets a length of -1 and
                // throws ArgumentOutOfRangeException.
                m = "12";
                d = d.Replace("DEC", "|");
                t = d.Substring(0, d.IndexOf("|"));
                x = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime) ret = d.Substring(d.IndexOf(":") - 2);
                else ret = "00:00:00.000";
                string date = String.Format("{0}-{1}-{2} {3}", x, m, t, ret);
                result = DateTime.Parse(date);
            }
            // Each branch either assigns result or throws, so the initial DateTime.MinValue is
            // never returned.
            return result;

        }
        
    }

}

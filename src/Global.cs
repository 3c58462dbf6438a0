/*
 * Loads the importer's shared configuration and provides helpers for platform checks, month-name
 * date parsing and JSON conversion. Constructing Global with an argument array picks a store
 * folder for the current OS, reads '<name>.json' from it, and keeps both the folder and the parsed
 * Settings in static properties. That constructor must therefore run before anything reads
 * StorageDir or Settings. ServiceUrl is chosen from the first program argument. DateFormatter
 * turns text such as '05JAN2021 12:30:00' into a DateTime, and Deserialize and Serialize send JSON
 * through the shared Converter.Settings.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.InteropServices;

namespace importer
{
    public class Global
    {
        /// <summary>
        /// Static, so a value set through either constructor or a setter is seen by all code; it
        /// stays null until the array constructor or the setter assigns it.
        /// </summary>
        private static Settings _settings;
        /// <summary>
        /// Built with a trailing separator, so a file name can be appended to it directly or
        /// through Path.Combine.
        /// </summary>
        private static string _storageDir;
        public static string StorageDir
        {
            get => _storageDir;
            set => _storageDir = value;
        }
        public static Settings Settings
        {
            get => _settings;
            set => _settings = value;
        }
        /// <summary>
        /// Compares the first program argument exactly and case-sensitively: 'pelleno' returns
        /// RALRETRAImport.ServiceUrl, 'rallebex' returns PDAImport.ServiceUrl, and any other value
        /// gives an empty string rather than an error.
        /// </summary>
        public static string ServiceUrl
        {
            get
            {
                if (Program.Args[0] == "pelleno")
                {
                    return RALRETRAImport.ServiceUrl;
                }
                else if (Program.Args[0] == "rallebex")
                {
                    return PDAImport.ServiceUrl;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Leaves StorageDir and Settings untouched; only the array constructor loads them.
        /// </summary>
        public Global()
        {

        }
        /// <summary>
        /// Element 0 names both the store's parent folder and the settings file. Element 1 is the
        /// folder under /Users or /home and is read only on macOS and Linux, so Windows needs just
        /// one element. For {"app","user"} on Linux the store is /home/user/app/store/ and the file
        /// read is /home/user/app/store/app.json.
        /// </summary>
        public Global(string[] settingsFile)
        {
            if (IsWindows())
            {
                // Every slash is replaced after formatting, so 'C:/app/store/' becomes
                // 'C:\app\store\'.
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
                // Reached on any other platform, so no StorageDir is set and no settings are
                // loaded.
                throw new Exception("OS cannot be detected.");
            }

            Settings = new Settings();
            // Uses Json.NET's default settings rather than Converter.Settings. ReadAllText throws
            // if the file is missing. Because Settings is opt-in, only members marked JsonProperty
            // are filled and the rest keep their defaults.
            Settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Path.Combine(StorageDir, string.Format("{0}.json", settingsFile[0]))));
        }

        /// <summary>
        /// The three checks are independent; the constructor tests them in the order Windows,
        /// macOS, Linux and uses the first that is true.
        /// </summary>
        public static bool IsWindows()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        public static bool IsMacOS()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        }
        public static bool IsLinux()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        }

        /// <summary>
        /// Expects the day, then an upper-case month token, then a four-digit year, as in
        /// '05JAN2021 12:30:00'. Each branch swaps the token for '|', takes the text before it as
        /// the day and the four characters after it as the year, and passes 'yyyy-MM-dd time' to
        /// DateTime.Parse. That example becomes '2021-01-05 12:30:00'. Matching is case-sensitive
        /// and the first branch that matches wins. With hastime false the time text is ignored and
        /// the result is midnight.
        /// </summary>
        public static DateTime DateFormatter(string d, bool hastime = true)
        {
            string month;
            string day;
            string year;
            string time;
            DateTime returnDate = new DateTime();
            if (d.IndexOf("JAN") != -1)
            {
                month = "01";
                d = d.Replace("JAN", "|");
                day = d.Substring(0, d.IndexOf("|"));
                // The year must follow the month token directly; a space or fewer than four
                // remaining characters yields a wrong year or a Substring exception.
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    // The time is taken from two characters before the first colon to the end,
                    // so a two-digit hour is kept whole. For "05|2021 12:30:00", the colon is at
                    // 10 and the time is "12:30:00"; for "05|2021 9:30:00" it is " 9:30:00". The
                    // text must contain a colon when hastime is true, or the start index is
                    // negative and Substring throws.
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    // A fixed midnight time, so input without a colon is accepted only when
                    // hastime is false.
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("FEB") != -1)
            {
                month = "02";
                d = d.Replace("FEB", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("MARCH") != -1)
            {
                // The full name is tested before 'MAR'. Otherwise '05MARCH2021' would become
                // '05|CH2021', the year would read 'CH20' and DateTime.Parse would throw.
                month = "03";
                d = d.Replace("MARCH", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("MAR") != -1)
            {
                // Reached only when 'MARCH' was absent, so replacing 'MAR' never leaves a trailing
                // 'CH' before the year.
                month = "03";
                d = d.Replace("MAR", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("APRIL") != -1)
            {
                // Tested before 'APR' for the same reason as MARCH: the short token inside 'APRIL'
                // would leave 'IL' where the year is read.
                month = "04";
                d = d.Replace("APRIL", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("APR") != -1)
            {
                month = "04";
                d = d.Replace("APR", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("MAY") != -1)
            {
                month = "05";
                d = d.Replace("MAY", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("JUNE") != -1)
            {
                // Tested before 'JUN' so that 'JUNE' does not leave an 'E' in front of the year.
                month = "06";
                d = d.Replace("JUNE", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("JUN") != -1)
            {
                month = "06";
                d = d.Replace("JUN", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("JULY") != -1)
            {
                // Tested before 'JUL' so that 'JULY' does not leave a 'Y' in front of the year.
                month = "07";
                d = d.Replace("JULY", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("JUL") != -1)
            {
                month = "07";
                d = d.Replace("JUL", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("AUG") != -1)
            {
                month = "08";
                d = d.Replace("AUG", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("SEPT") != -1)
            {
                // Tested before 'SEP' so that 'SEPT' does not leave a 'T' in front of the year.
                month = "09";
                d = d.Replace("SEPT", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("SEP") != -1)
            {
                month = "09";
                d = d.Replace("SEP", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("OCT") != -1)
            {
                month = "10";
                d = d.Replace("OCT", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("0CT") != -1)
            {
                // Matches the token spelled with a digit zero as its first character and maps it
                // to October like 'OCT'.
                month = "10";
                d = d.Replace("0CT", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else if (d.IndexOf("NOV") != -1)
            {
                month = "11";
                d = d.Replace("NOV", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }
            else
            {
                // Any text matching no earlier token lands here and is treated as December. If it
                // holds no 'DEC' either, no '|' exists, IndexOf returns -1 and Substring(0, -1)
                // throws ArgumentOutOfRangeException.
                month = "12";
                d = d.Replace("DEC", "|");
                day = d.Substring(0, d.IndexOf("|"));
                year = d.Substring(d.IndexOf("|") + 1, 4);
                if (hastime)
                {
                    time = d.Substring(d.IndexOf(":") - 2);
                }
                else
                {
                    time = "00:00:00.000";
                }
                returnDate = DateTime.Parse($"{year}-{month}-{day} {time}");
            }

            // Every branch assigns returnDate, so the default DateTime set at the start is never
            // returned.
            return returnDate;
        }
    }
    public static class Deserialize
    {
        /// <summary>
        /// Applies Converter.Settings, so $id, $ref and $type are not read as metadata and
        /// date-like strings are not turned into dates when read into untyped values.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Converter.Settings);
    }
    public static class Serialize
    {
        /// <summary>
        /// An extension method, so any value can call ToJson(). DateTime values are written in the
        /// "\/Date(milliseconds)\/" form because of MicrosoftDateFormat.
        /// </summary>
        public static string ToJson<T>(this T self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }
    internal static class Converter
    {
        /// <summary>
        /// Ignore stops $-prefixed keys from being read as metadata. DateParseHandling.None keeps
        /// date text as strings. MicrosoftDateFormat controls how dates are written.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
        };
    }
}

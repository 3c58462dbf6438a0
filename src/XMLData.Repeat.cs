/*
 * Builds two static string-keyed lookups from XML files in Global.StorageDir, keyed by element
 * name with the element's text as value; CCLookup and IntervalLookup stay null until their Build
 * method runs or a caller sets them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace importer
{
    public class XMLData
    {
        private static Dictionary<string, string> _cclookup;
        private static Dictionary<string, int> _intervalLookup;

        public static Dictionary<string, string> CCLookup { get { return _cclookup; } set { _cclookup = value; } }
        public static Dictionary<string, int> IntervalLookup { get { return _intervalLookup; } set { _intervalLookup = value; } }

        public static void BuildIntervalLookup()
        {
            string storagedir = Global.StorageDir;
            _intervalLookup = new Dictionary<string, int>();
            XDocument doc = XDocument.Load(System.IO.Path.Combine(storagedir, "IntervalData.xml"));
            // Takes every nested element, not just direct children; a repeated element name makes
            // ToDictionary throw.
            Dictionary<string, string> lookup = doc.Root.DescendantNodes().OfType<XElement>()
                    .ToDictionary(n => n.Name.ToString(), n => n.Value);
            foreach (KeyValuePair<string, string> kvp in lookup)
            {
                // Removes each ZZ from the name, so ZZ30 becomes key 30; non-numeric text makes
                // int.Parse throw.
                _intervalLookup.Add(kvp.Key.Replace("ZZ", ""), int.Parse(kvp.Value));
            }

        }

        public static void BuildCCLookup(string os)
        {
            string filename = System.IO.Path.Combine(Global.StorageDir, "CCAddresses.xml");
            _cclookup = new Dictionary<string, string>();
            XDocument doc = XDocument.Load(filename);
            _cclookup = doc.Root.DescendantNodes().OfType<XElement>()
                    .ToDictionary(n => n.Name.ToString(), n => n.Value);
        }
    }
}

/*
 * Loads two static lookups from XML files in Global.StorageDir, each keyed by element name. Each
 * Build call replaces its dictionary, and the properties return null until the matching Build
 * method has run.
 */
using System.Collections;
using System.Xml.Linq;

namespace importer
{
    public class XMLData
    {
        static Dictionary<string, string> _cclookup = null;
        static Dictionary<string, int> _intervalLookup = null;
        public static Dictionary<string, string> CCLookup { get => _cclookup; set => _cclookup = value; }
        public static Dictionary<string, int> IntervalLookup { get => _intervalLookup; set => _intervalLookup = value; }
        public static void BuildIntervalLookup()
        {
            string xmlPath = Global.StorageDir;
            _intervalLookup = new Dictionary<string, int>();
            string finalPath = System.IO.Path.Combine(xmlPath, "IntervalData.xml");
            XDocument doc = XDocument.Load(finalPath);
            // DescendantNodes reaches elements at every depth, not only the root's children.
            // ToDictionary throws on any repeated element name.
            IEnumerable<XElement> elements = doc.Root.DescendantNodes().OfType<XElement>();
            Dictionary<string, string> intervals = elements.ToDictionary(n => n.Name.ToString(), n => n.Value);
            foreach (KeyValuePair<string, string> interval in intervals)
            {
                // Every "ZZ" is removed from the name and the text is parsed as an int, so ZZ30
                // holding 7 gives key "30" with value 7. Text that is not an integer throws, and
                // so does a key duplicated after stripping.
                _intervalLookup.Add(interval.Key.Replace("ZZ", ""), int.Parse(interval.Value));
            }
        }
        public static void BuildCCLookup(string os)
        {   

            string xmlPath = Global.StorageDir;
            string finalPath = System.IO.Path.Combine(xmlPath, "CCAddresses.xml");
            _cclookup = new Dictionary<string, string>();
            XDocument doc = XDocument.Load(finalPath);
            IEnumerable<XElement> rootedCCs = doc.Root.DescendantNodes().OfType<XElement>();
            // The dictionary holds the raw text of each element in CCAddresses.xml, keyed by
            // element name.
            _cclookup = rootedCCs.ToDictionary(n => n.Name.ToString(), n => n.Value);
        }
    }
}

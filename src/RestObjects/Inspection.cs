using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Only ID and Interval are mapped. Other fields in the JSON are ignored on read.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Inspection
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "Interval")]
        public string Interval { get; set; }
    }
}

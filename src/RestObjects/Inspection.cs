using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Only ID is mapped. Other fields in the JSON are ignored on read.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Inspection
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
    }
}

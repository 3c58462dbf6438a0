using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Inspection template. Name holds the model it is for; level and type carry the IDs that RALRETRAImport matches.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Template
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "InspectionLevel")]
        public InspectionLevel InspectionLevel { get; set; }
        [JsonProperty(PropertyName = "InspectionType")]
        public InspectionType InspectionType { get; set; }
    }
}

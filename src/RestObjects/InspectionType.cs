using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Inspection type record; its Name keys RALRETRAImport.InspectionType.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class InspectionType
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
    }
}

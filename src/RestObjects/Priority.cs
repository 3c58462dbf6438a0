/*
 * Carries a priority's ID and Name; only these two JsonProperty members are serialized.
 */
using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Work order priority.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Priority
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
    }
}

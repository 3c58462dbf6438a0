/*
 * Carries a status's ID and Name; only these two JsonProperty members are serialized.
 */
using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Work order status.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Status
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
    }
}

/*
 * Maps one reason record to the service's JSON; only JsonProperty members are serialized, under
 * names equal to the property names.
 */
using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Work order reason.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Reason
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "IsActive")]
        public bool IsActive { get; set; }
        [JsonProperty(PropertyName = "CreateDate")]
        public DateTime CreateDate { get; set; }
        [JsonProperty(PropertyName = "CreateUserID")]
        public int CreateUserID { get; set; }
        /// <summary>
        /// UpdateDate is nullable, so a missing or null value is kept as null rather than a default
        /// date.
        /// </summary>
        [JsonProperty(PropertyName = "UpdateDate")]
        public DateTime? UpdateDate { get; set; }
        [JsonProperty(PropertyName = "UpdateUserID")]
        public int UpdateUserID { get; set; }
    }
}

/*
 * Newtonsoft.Json opt-in contract for an inspection level, with its nested InspectionType object.
 */
using Newtonsoft.Json;

namespace importer.RestObjects
{
    [JsonObject(MemberSerialization.OptIn)]
    public class InspectionLevel
    {
        [JsonProperty(PropertyName = "CreateDate")]
        public DateTime CreateDate { get; set; }
        [JsonProperty(PropertyName = "CreateUserID")]
        public int CreateUserID { get; set; }
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "InspectionType")]
        public InspectionType InspectionType { get; set; }
        /// <summary>
        /// Has only a getter. It is written to JSON as InspectionType.ID, or 0 when InspectionType
        /// is null, and a value for it in incoming JSON is not stored.
        /// </summary>
        [JsonProperty(PropertyName = "InspectionTypeID")]
        public int InspectionTypeID { get { return InspectionType != null ? InspectionType.ID : 0; }  }
        [JsonProperty(PropertyName = "IsActive")]
        public bool IsActive { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "UpdateDate")]
        public DateTime? UpdateDate { get; set; }
        [JsonProperty(PropertyName = "UpdateUserID")]
        public int? UpdateUserID { get; set; }
    }
}

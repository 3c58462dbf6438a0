/*
 * Newtonsoft.Json contract for a customer record, serialized in opt-in mode so only members marked
 * JsonProperty take part. It appears nested in Equipment, whose CustomerID is read from this ID.
 */
using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Customer record exchanged with the web service. Only the JsonProperty members are mapped. A
    /// A missing CreateDate reads as DateTime.MinValue, while a missing UpdateDate stays null.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Customer
    {
        [JsonProperty(PropertyName = "Address")]
        public string Address { get; set; }
        [JsonProperty(PropertyName = "Address2")]
        public string Address2 { get; set; }
        [JsonProperty(PropertyName = "City")]
        public string City { get; set; }
        [JsonProperty(PropertyName = "State")]
        public string State { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "Number")]
        public string Number { get; set; }
        /// <summary>
        /// A missing ID reads as 0. Equipment.CustomerID also reports 0 when no Customer is
        /// attached.
        /// </summary>
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "IsActive")]
        public bool IsActive { get; set; }
        [JsonProperty(PropertyName = "Phone1")]
        public string Phone1 { get; set; }
        [JsonProperty(PropertyName = "Phone2")]
        public string Phone2 { get; set; }
        [JsonProperty(PropertyName = "Fax")]
        public string Fax { get; set; }
        [JsonProperty(PropertyName = "ZipCode")]
        public string ZipCode { get; set; }
        [JsonProperty(PropertyName = "CreateDate")]
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// CreateUserID and UpdateUserID are non-nullable ints, so a missing value reads as 0
        /// rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "CreateUserID")]
        public int CreateUserID { get; set; }
        [JsonProperty(PropertyName = "UpdateDate")]
        public DateTime? UpdateDate { get; set; }
        [JsonProperty(PropertyName = "UpdateUserID")]
        public int UpdateUserID { get; set; }
    }
}

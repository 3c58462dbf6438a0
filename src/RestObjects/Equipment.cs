/*
 * Newtonsoft.Json opt-in contract for an equipment record with nested Make, Product, Model and
 * Customer objects. Each nested object has a matching ID property computed from it, so the ID and
 * the object written to JSON always agree, and a missing nested object is sent as ID 0.
 */
using importer;
using Newtonsoft.Json;

namespace importer.RestObjects
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Equipment
    {
        [JsonProperty(PropertyName = "CreateDate")]
        public DateTime CreateDate { get; set; }
        [JsonProperty(PropertyName = "CreateUserID")]
        public int CreateUserID { get; set; }
        /// <summary>
        /// The nullable types here let a JSON null or a missing value read as null instead of 0 or
        /// a default date.
        /// </summary>
        [JsonProperty(PropertyName = "BarcodeID")]
        public int? BarcodeID { get; set; }
        [JsonProperty(PropertyName = "Description")]
        public string? Description { get; set; }
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "IsActive")]
        public bool IsActive { get; set; }
        [JsonProperty(PropertyName = "LastServiceDate")]
        public DateTime? LastServiceDate { get; set; }
        [JsonProperty(PropertyName = "Location")]
        public string? Location { get; set; }
        [JsonProperty(PropertyName = "ManufacturerYear")]
        public string? ManufacturerYear { get; set; }
        [JsonProperty(PropertyName = "MeterReading")]
        public string? MeterReading { get; set; }
        [JsonProperty(PropertyName = "Number")]
        public string? Number { get; set; }
        [JsonProperty(PropertyName = "Odometer")]
        public string? Odometer { get; set; }
        [JsonProperty(PropertyName = "SerialNumber")]
        public string SerialNumber { get; set; }
        [JsonProperty(PropertyName = "UpdateDate")]
        public DateTime? UpdateDate { get; set; }
        [JsonProperty(PropertyName = "UpdateUserID")]
        public int? UpdateUserID { get; set; }
        [JsonProperty(PropertyName = "Make")]
        public Make Make { get; set; }
        /// <summary>
        /// MakeID holds no stored value. The getter reads Make.ID, or 0 when Make is null, so
        /// MakeID changes only when Make changes. ProductID, ModelID and CustomerID below follow
        /// the same rule.
        /// </summary>
        [JsonProperty(PropertyName = "MakeID")]
        public int MakeID { get { return Make != null ? Make.ID : 0; } set { value = Make != null ? Make.ID : 0; } }
        [JsonProperty(PropertyName = "Product")]
        public Product Product { get; set; }
        [JsonProperty(PropertyName = "ProductID")]
        public int ProductID { get { return Product != null ? Product.ID : 0; } set { value = Product != null ? Product.ID : 0; } }
        [JsonProperty(PropertyName = "Model")]
        public Model Model { get; set; }
        [JsonProperty(PropertyName = "ModelID")]
        public int ModelID { get { return Model != null ? Model.ID : 0; } set { value = Model != null ? Model.ID : 0; } }
        [JsonProperty(PropertyName = "Customer")]
        public Customer Customer { get; set; }
        [JsonProperty(PropertyName = "CustomerID")]
        public int CustomerID { get { return Customer != null ? Customer.ID : 0; } set { value = Customer != null ? Customer.ID : 0; } }
    }
}

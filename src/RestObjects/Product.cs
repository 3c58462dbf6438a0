using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Product record from the web service; ID 14 is the default product for new models.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Product
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
    }
}

using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Service user; Number is matched against the printout's EMPID.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class User
    {
        [JsonProperty(PropertyName = "Number")]
        public string Number { get; set; }
    }
}

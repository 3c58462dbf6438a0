/*
 * Defines the JSON shape of the settings file that Global's constructor loads, plus another copy
 * of the Deserialize, Serialize and Converter helpers with the same three options. Every settings
 * class is opt-in, so only properties marked JsonProperty are read or written, each under the key
 * named in its attribute. Settings nests a MailProperties object and a Garvaria object.
 */
namespace importer
{
    using Newtonsoft.Json;

    public static class Deserialize
    {
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, Converter.Settings); }
    }

    public static class Serialize
    {
        public static string ToJson<T>(this T self) { return JsonConvert.SerializeObject(self, Converter.Settings); }
    }

    internal static class Converter
    {
        /// <summary>
        /// Same options as the Converter in Global.cs, so JSON passed through either copy is
        /// handled alike.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
        };
    }

    // Settings part

    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Settings
    {
        [JsonProperty(PropertyName = "Remote")]
        public bool Remote { get; set; }

        [JsonProperty(PropertyName = "LogFile")]
        public string LogFile { get; set; }

        /// <summary>
        /// Null when the JSON has no MailProperties object, so callers must check it before reading
        /// its members.
        /// </summary>
        [JsonProperty(PropertyName = "MailProperties")]
        public MailProperties MailProperties { get; set; }

        /// <summary>
        /// Also null when the key is absent; it holds the LocalService and RemoteService strings.
        /// </summary>
        [JsonProperty(PropertyName = "Garvaria")]
        public Garvaria Garvaria { get; set; }

        [JsonProperty(PropertyName = "Customer")]
        public string Customer { get; set; }
    }

    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class MailProperties
    {
        [JsonProperty(PropertyName = "AppID")]
        public string AppID { get; set; }

        /// <summary>
        /// The JSON key is spelled 'TenentID' while the property is TenantID, so the settings file
        /// must use the key exactly as written in the attribute.
        /// </summary>
        [JsonProperty(PropertyName = "TenentID")]
        public string TenantID { get; set; }

        [JsonProperty(PropertyName = "ObjectId")]
        public string ObjectId { get; set; }

        [JsonProperty(PropertyName = "SecretID")]
        public string SecretID { get; set; }

        [JsonProperty(PropertyName = "SecretV")]
        public string SecretV { get; set; }

        [JsonProperty(PropertyName = "Mailbox")]
        public string Mailbox { get; set; }

        [JsonProperty(PropertyName = "Url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "Password")]
        public string Password { get; set; }

        [JsonProperty(PropertyName = "Username")]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "Scope")]
        public string Scope { get; set; }

        [JsonProperty(PropertyName = "Filter")]
        public string Filter { get; set; }
    }

    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Garvaria
    {
        [JsonProperty(PropertyName = "LocalService")]
        public string LocalService { get; set; }

        [JsonProperty(PropertyName = "RemoteService")]
        public string RemoteService { get; set; }
    }
}

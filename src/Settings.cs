/*
 * Holds configuration that Newtonsoft.Json reads from or writes to JSON: Settings is the root
 * object, and it nests a MailProperties object and a Garvaria object under keys of the same names.
 */
namespace importer
{
    using Newtonsoft.Json;

    /// <summary>
    /// Opt-in serialization reads and writes only members marked JsonProperty; a key missing from
    /// the JSON leaves its property at the default, false for Remote and null for the others.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Settings
    {
        [JsonProperty("Remote")]
        public bool Remote { get; set; }

        [JsonProperty("LogFile")]
        public string LogFile { get; set; }

        [JsonProperty("MailProperties")]
        public MailProperties MailProperties { get; set; }

        [JsonProperty("Garvaria")]
        public Garvaria Garvaria { get; set; }

        [JsonProperty("Customer")]
        public string Customer { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MailProperties
    {
        [JsonProperty("AppID")]
        public string AppID { get; set; }

        /// <summary>
        /// The JSON key is spelled TenentID, so a file must use that spelling for TenantID to be
        /// filled.
        /// </summary>
        [JsonProperty("TenentID")]
        public string TenantID { get; set; }

        [JsonProperty("ObjectId")]
        public string ObjectId { get; set; }

        [JsonProperty("SecretID")]
        public string SecretID { get; set; }

        [JsonProperty("SecretV")]
        public string SecretV { get; set; }

        [JsonProperty("Mailbox")]
        public string Mailbox { get; set; }

        [JsonProperty("Url")]
        public string Url { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        [JsonProperty("Username")]
        public string Username { get; set; }

        [JsonProperty("Scope")]
        public string Scope { get; set; }

        [JsonProperty("Filter")]
        public string Filter { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Garvaria
    {
        [JsonProperty("LocalService")]
        public string LocalService { get; set; }

        [JsonProperty("RemoteService")]
        public string RemoteService { get; set; }
    }
}

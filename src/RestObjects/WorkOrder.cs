/*
 * Holds one work order as JSON for the service, tying a technician, reason, priority, status,
 * equipment and customer together as nested objects; only JsonProperty members are serialized,
 * under names equal to the property names.
 */
using Newtonsoft.Json;

namespace importer.RestObjects
{
    /// <summary>
    /// Work order record posted to workorders.svc.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WorkOrder
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }
        [JsonProperty(PropertyName = "Number")]
        public string Number { get; set; }
        /// <summary>
        /// Nested references are whole objects; one left null is written as a JSON null under
        /// Json.NET's default settings.
        /// </summary>
        [JsonProperty(PropertyName = "Technician")]
        public User Technician { get; set; }
        [JsonProperty(PropertyName = "Reason")]
        public Reason Reason { get; set; }
        [JsonProperty(PropertyName = "Priority")]
        public Priority Priority { get; set; }
        [JsonProperty(PropertyName = "Status")]
        public Status Status { get; set; }
        [JsonProperty(PropertyName = "Equipment")]
        public Equipment Equipment { get; set; }
        [JsonProperty(PropertyName = "Customer")]
        public Customer Customer { get; set; }
        /// <summary>
        /// MeterReading is decimal, so a reading keeps its exact decimal digits rather than passing
        /// through a binary double.
        /// </summary>
        [JsonProperty(PropertyName = "MeterReading")]
        public decimal MeterReading { get; set; }
        /// <summary>
        /// Both scheduled dates are non-nullable and hold DateTime.MinValue unless set.
        /// </summary>
        [JsonProperty(PropertyName = "ScheduledStartDate")]
        public DateTime ScheduledStartDate { get; set; }
        [JsonProperty(PropertyName = "ScheduledEndDate")]
        public DateTime ScheduledEndDate { get; set; }
        [JsonProperty(PropertyName = "SpecialInstructions")]
        public string SpecialInstructions { get; set; }
        [JsonProperty(PropertyName = "CreateDate")]
        public DateTime CreateDate { get; set; }
        [JsonProperty(PropertyName = "CreateUserID")]
        public int CreateUserID { get; set; }
        [JsonProperty(PropertyName = "UpdateDate")]
        public DateTime? UpdateDate { get; set; }
        [JsonProperty(PropertyName = "UpdateUserID")]
        public int UpdateUserID { get; set; }
    }
}

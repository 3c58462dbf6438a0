namespace importer.ImportObjects
{
    /// <summary>
    /// Work order fields of a printout. InspectionLevel and InspectionType hold the service's IDs
    /// as text.
    /// </summary>
    public class WorkOrderImport
    {
        public string Number { get; set; }
        public string Segment { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime OpnDt { get; set; }
        public DateTime ScheduledStartDate { get; set; }
        public string TechnicianUserID { get; set; }
        public string InspectionLevel { get; set; }
        public string InspectionType { get; set; }
        public string InspectionInterval { get; set; }
        public string CodeAndDescriptionOriginal { get; set; }
    }
}

/*
 * Work item for one saved mail attachment, with nullable annotations on its reference members.
 * Program fills Sender, SenderName and FileName when it saves the file. After the import, Success,
 * WorkOrderNumber and Validation shape the reply text and decide whether the file goes to the
 * success or failure folder.
 */
using Newtonsoft.Json;

namespace importer
{
    public class ToDo
    {
        public string?                  Sender              { get; set; }
        public string?                  SenderName          { get; set; }
        public string?                  FileName            { get; set; }
        public string?                  PathToFile          { get; set; }
        public string?                  WorkOrderNumber     { get; set; }
        public bool                     Success             { get; set; }
        public string?                  Validation          { get; set; }
        public ImportObjects.WorkOrderImport?  WorkOrder         { get; set; }
        public ImportObjects.CustomerImport?   Customer          { get; set; }
        public ImportObjects.EquipmentImport?  Equipment         { get; set; }
        public List<ImportObjects.PartImport>? Parts             { get; set; }
    }
}

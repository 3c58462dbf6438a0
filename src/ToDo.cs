/*
 * Work item for one attachment saved by a mail pass. FileName is its name inside
 * Global.StorageDir, which may carry a numeric suffix that avoids clashes, and Sender receives the
 * reply.
 */
using System.Collections.Generic;

namespace importer
{
    public class ToDo
    {
        public string Sender { get; set; }
        public string SenderName { get; set; }
        public string FileName { get; set; }
        public string PathToFile { get; set; }

        public string WorkOrderNumber { get; set; }
        public string InspectionInterval { get; set; }


        public bool Success { get; set; }
        /// <summary>
        /// Included in the reply text only when Success is false.
        /// </summary>
        public string Validation { get; set; }

        public string SpecialInstruction { get; set; }
        public ImportObjects.WorkOrderImport WorkOrder { get; set; }
        public ImportObjects.CustomerImport Customer { get; set; }
        public ImportObjects.EquipmentImport Equipment { get; set; }
        public List<ImportObjects.PartImport> Parts { get; set; }

    }
}

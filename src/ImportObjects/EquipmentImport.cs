using importer.RestObjects;

namespace importer.ImportObjects
{
    /// <summary>
    /// Machine line of a printout (line 11). MID is the service's ID of the machine, 0 when the
    /// serial is not known there.
    /// </summary>
    public class EquipmentImport
    {
        public string Make { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string EquipmentNumber { get; set; }
        public string MeterReading { get; set; }
        public int MID { get; set; }
        public bool IsNew { get; set; }

        /// <summary>
        /// Searches equipments.svc by serial through RALRETRAImport.FindMachines and returns the ID
        /// of the last machine whose serial is exactly this one, or 0 when there is none.
        /// </summary>
        public static int MachineExists(string serial)
        {
            Equipment machine = RALRETRAImport.FindMachines(serial).FindAll(x => x.SerialNumber == serial).LastOrDefault();
            return machine == null ? 0 : machine.ID;
        }
    }
}

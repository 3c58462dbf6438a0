/*
 * Reads the first sheet of a fixed spreadsheet into a DataTable, picks the distinct work order
 * numbers that have a service tech on segment 02 or 03 rows, and loads lookup lists from the REST
 * service into static fields. All state is static and shared by every caller, and BuildDefaults
 * must run before any code reads the cached lists or the fixed status, priority and reason
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using importer.RestObjects;
using ExcelDataReader;
using System.Data;
using System.Text;

namespace importer
{
    public class PDAImport
    {
        #region Private Props

        private static string _serviceUrl;
        private static RESTService _rservice;

        private static List<Customer> _customers;
        private static List<Make> _makes;
        private static List<Product> _products;
        private static List<Model> _models;
        private static List<InspectionType> _inspectionTypes;
        private static List<Template> _templates;
        private static List<User> _users;
        private static Status _status;
        private static Priority _priority;
        private static Reason _reason;
        #endregion

        #region Public Props
        public static string ServiceUrl
        {
            get { return _serviceUrl; }
            set { _serviceUrl = value; }
        }

        public static Dictionary<string, int> InspectionType;
        #endregion

        public static DataTable ReadFile()
        {
            
            string inputFilePath = Path.Combine(Global.StorageDir, "PDAFILE.XLS");

            // Registering the code-page provider lets ExcelDataReader decode the legacy encodings
            // used in binary .XLS files on .NET Core; without it, reading such a file can throw.
            Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            using (var stream = File.Open(inputFilePath, FileMode.Open, FileAccess.Read))
            {
                IExcelDataReader reader;
                // ToUpper makes the check case-insensitive, and with the name fixed to PDAFILE.XLS
                // the binary reader is the branch taken.
                if (Path.GetExtension(inputFilePath).ToUpper() == ".XLS")
                {
                    reader = ExcelReaderFactory.CreateBinaryReader(stream, null);
                }
                else
                {
                    reader = ExcelReaderFactory.CreateOpenXmlReader(stream, null);
                }

                // UseHeaderRow turns the first row into column names, so the "Segment Number",
                // "Service Tech" and "DBS Workorder Number" lookups in DistinctWorkOrders depend
                // on those header texts.
                var conf = new ExcelDataSetConfiguration
                {
                    ConfigureDataTable = _ => new ExcelDataTableConfiguration
                    {
                        UseHeaderRow = true
                    }

                };


                // Only the first sheet is returned. The reader and the stream are disposed when
                // the method returns.
                using (reader)
                {
                    return reader.AsDataSet(conf).Tables[0];
                }
            }
            
        }

        public static List<string> DistinctWorkOrders(DataTable data)
        {
            var lst = new List<string>();

            // Segments are compared as exact text, so "2" does not match. For example, rows (02,
            // tech set, W1), (03, tech set, W1) and (02, empty tech, W2) yield just W1.
            var query = (from row in data.AsEnumerable()
                        where (row.Field<string>("Segment Number") == "02" || row.Field<string>("Segment Number") == "03") && !String.IsNullOrEmpty(row.Field<string>("Service Tech"))
                        select row.Field<string>("DBS Workorder Number")
                        ).Distinct();

            lst.AddRange(query);

            
            return lst;
        }

        /// <summary>
        /// Picks the remote or local URL from settings, then makes one REST call per lookup list
        /// and stores each result in a static field.
        /// </summary>
        public static void BuildDefaults()
        {
            if (Global.Settings.Remote)
            {
                _serviceUrl = Global.Settings.Garvaria.RemoteService;
            }
            else
            {
                _serviceUrl = Global.Settings.Garvaria.LocalService;
            }

            _rservice = new RESTService();
            _customers = _rservice.RestGet<Customer>("customers.svc");
            _makes = _rservice.RestGet<Make>("makes.svc");
            _products = _rservice.RestGet<Product>("products.svc");
            _models = _rservice.RestGet<Model>("models.svc");
            _inspectionTypes = _rservice.RestGet<InspectionType>("inspectionTypes.svc");
            _templates = _rservice.RestGet<Template>("templates.svc");
            _users = _rservice.RestGet<User>("users.svc");
            // The status, priority and reason are built locally with fixed values rather than
            // fetched, so nothing here checks them against the service.
            _status = new Status();
            _status.ID = 1;
            _status.Name = "Open";
            _priority = new Priority();
            _priority.ID = 3;
            _priority.Name = "Medium";
            _reason = new Reason();
            _reason.ID = 9;
            _reason.Name = "Cust. Request";
            _reason.IsActive = true;
            _reason.CreateDate = new DateTime(2013, 10, 1, 9, 23, 7);
            _reason.CreateUserID = -1;
            _reason.UpdateDate = new DateTime(2013, 10, 1, 9, 23, 7);
            _reason.UpdateUserID = -1;

        }
    }
}

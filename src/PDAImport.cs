/*
 * Loads the first worksheet of a fixed-name Excel export from the storage directory into a
 * DataTable, and picks out the distinct work order numbers of segment 02 or 03 rows that name a
 * service technician. ReadFile must supply the table that DistinctWorkOrders filters, because the
 * filter reads columns by header name. BuildDefaults works separately: it chooses the service URL
 * from settings, fetches lookup lists over REST into static caches, and builds fixed status,
 * priority and reason values, so it must run before anything reads those caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using ExcelDataReader;
using System.Data;
using importer.RestObjects;

namespace importer
{
	public class PDAImport
	{
		/// <summary>
		/// Backing field for ServiceUrl; BuildDefaults overwrites it with the remote or local
		/// address according to the settings' Remote flag.
		/// </summary>
		static string _serviceUrl;
		static RESTService _rservice;
		static List<Customer> _customers;
		static List<Make> _makes;
		static List<Product> _products;
		static List<Model> _models;
		static List<InspectionType> _inspectionTypes;
		static List<Template> _templates;
		static List<User> _users;
		static Status _status;
		static Priority _priority;
		static Reason _reason;
		public static Dictionary<string, int> InspectionType;
		public static string ServiceUrl
		{
			get
			{
				return _serviceUrl;
			}
			set
			{
				_serviceUrl = value;
			}
		}

		// Read PDAFILE.XLS from the StorageDir
		public static DataTable ReadFile()
		{
			string file = Path.Combine(Global.StorageDir, "PDAFILE.XLS");
			// ExcelDataReader needs the code-page encodings registered to decode legacy binary
			// .xls workbooks on .NET Core; registering again on a later call is harmless.
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
			using (var stream = File.Open(file, FileMode.Open, FileAccess.Read))
			{
				IExcelDataReader reader;
				// The file name is fixed with an .XLS extension, so the binary reader is the
				// branch taken; the OpenXml reader applies only if that name changes to .xlsx.
				if (Path.GetExtension(file).ToUpper() == ".XLS")
				{
					reader = ExcelReaderFactory.CreateBinaryReader(stream);
				}
				else
				{
					reader = ExcelReaderFactory.CreateOpenXmlReader(stream);
				}
				// UseHeaderRow turns the first sheet row into column names, which
				// DistinctWorkOrders depends on ("Segment Number", "Service Tech", "DBS Workorder
				// Number").
				ExcelDataSetConfiguration config = new ExcelDataSetConfiguration
				{
					ConfigureDataTable = (_) => new ExcelDataTableConfiguration
					{
						UseHeaderRow = true,
					}
				};
				var result = reader.AsDataSet(config);
				// AsDataSet has already copied every row into the DataSet, so the reader can be
				// released before the table is returned; the file stream closes when the using
				// block ends.
				reader.Dispose();
				// Only the first worksheet is returned; any other sheets are dropped.
				return result.Tables[0];
			}
		}


		public static List<string> DistinctWorkOrders(DataTable data)
		{
			// Begin the process by finding the work order number for segments 02 and 03 for which the service technician has a value
			List<string> workOrders = new List<string>();
			// Segment numbers are compared as text, so a cell holding "2" rather than "02" is not
			// matched; a technician cell that is empty or DBNull excludes the row.
			var query = from row in data.AsEnumerable()
						where
						((row.Field<string>("Segment Number") == "02" ||
						row.Field<string>("Segment Number") == "03") &&
						 !string.IsNullOrEmpty(row.Field<string>("Service Tech")))
						select row.Field<string>("DBS Workorder Number");
			// A work order that appears on several qualifying rows, for example on both an 02 and
			// an 03 row, is listed once.
			var result = query.Distinct();
			workOrders.AddRange(result);
			return workOrders;
		}

		public static void BuildDefaults()
		{
			if (Global.Settings.Remote)
				_serviceUrl = Global.Settings.Garvaria.RemoteService;
			else
				_serviceUrl = Global.Settings.Garvaria.LocalService;
			_rservice = new RESTService();
			_customers = _rservice.RestGet<Customer>("customers.svc", null);
			_makes = _rservice.RestGet<Make>("makes.svc", null);
			_products = _rservice.RestGet<Product>("products.svc", null);
			_models = _rservice.RestGet<Model>("models.svc", null);
			_inspectionTypes = _rservice.RestGet<InspectionType>("inspectionTypes.svc", null);
			_templates = _rservice.RestGet<Template>("templates.svc", null);
			_users = _rservice.RestGet<User>("users.svc", null);
			// These IDs and names are fixed values built here and are not looked up from the
			// service lists fetched above.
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
			_reason.CreateDate = new DateTime(2013, 10, 01, 9, 23, 07);
			_reason.CreateUserID = -1;
			_reason.UpdateDate = new DateTime(2013, 10, 01, 9, 23, 07);
			_reason.UpdateUserID = -1;
		}
	}
}

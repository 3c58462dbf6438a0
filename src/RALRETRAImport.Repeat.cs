using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using importer.ImportObjects;
using importer.RestObjects;

namespace importer
{
	public class RALRETRAImport
	{
		/// <summary>
		/// Set from settings by BuildDefaults; read and written through ServiceUrl.
		/// </summary>
		static string _serviceUrl;
		static RESTService _rservice;
		/// <summary>
		/// Loaded once by BuildDefaults; CreateNewCustomer appends each customer the service
		/// returns, and FindCustomer searches this list only, never the service.
		/// </summary>
		static List<Customer> _customers;
		static List<Make> _makes;
		static List<Product> _products;
		/// <summary>
		/// Grows with each model CreateNewModel posts, so a model created for one file is matched
		/// by name for later files of the same run.
		/// </summary>
		static List<Model> _models;
		static List<InspectionType> _inspectionTypes;
		static List<Template> _templates;
		static List<User> _users;
		static Status _status;
		static Priority _priority;
		static Reason _reason;
		/// <summary>
		/// Inspection type name to service ID, rebuilt by GetInspectionTypes before each file;
		/// PMInterval needs a "PM" entry as its fallback.
		/// </summary>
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
		#region File read methods

		/// <summary>
		/// Every carriage return is dropped, so CRLF files split cleanly on line feeds, but a file
		/// using bare CR separators comes back as one line. The whole text is trimmed before
		/// splitting, so blank lines at either end never appear.
		/// </summary>
		static List<string> ReadFileLines(string file)
		{
			List<string> data = new List<string>();
			string databin = string.Empty;
			// read file into string
			using (StreamReader read = new StreamReader(file))
			{
				databin = read.ReadToEnd();
				databin = databin.Trim();
				databin = databin.Replace("\r\r\r", "");
				databin = databin.Replace("\r\r", "");
				databin = databin.Replace("\r", "");
				read.Close();
			}
			string[] lines = databin.Trim().Split('\n');
			data.AddRange(lines);

			return data;
		}

		/// <summary>
		/// Removes only empty entries, walking backward so RemoveAt never shifts an index still to
		/// be visited; lines of spaces are kept, and ReadFile's Trim turns them into empty lines
		/// that still advance its line counter.
		/// </summary>
		static string[] RemoveWhiteSpace(ref List<string> filelines)
		{
			for (int lin = (filelines.Count - 1); lin >= 0; lin--)
				if (string.IsNullOrEmpty(filelines[lin])) filelines.RemoveAt(lin);
			return filelines.ToArray();
		}
		#endregion

		#region line methods
		static void Line1(string currentline, ref ToDo todo)
		{
			// Takes from column 5 to two characters before the first "*": in "XXXXX05MAR2023
			// 14:30:00 *" the star is at 24, giving "05MAR2023 14:30:00". A line without "*" gives
			// a negative length and throws.
			string val = currentline.Substring(5, (currentline.IndexOf("*") - 6));
			val = val.Trim();
			// Replaces each pair of spaces once, so three spaces become two.
			val = val.Replace("  ", " ");

			todo.WorkOrder.CreateDate = Global.DateFormatter(val, true);
		}

		static void Line2(string currentline, ref ToDo todo)
		{
			// Each label's own length is skipped ("Work Order" is 10, "Seg." is 4, "Opn Dt" is 6);
			// the number is the next 12 characters and the segment the next 25, so the line must
			// run that far or Substring throws.
			string workorder = currentline.Substring((currentline.IndexOf("Work Order") + 10), 12);
			workorder = workorder.Trim();
			todo.WorkOrder.Number = workorder;
			todo.WorkOrderNumber = workorder;
			string segment = currentline.Substring((currentline.IndexOf("Seg.") + 4), 25);
			segment = segment.Trim();
			todo.WorkOrder.Segment = segment;
			// The open date runs to the end of the line and is parsed without a time, so OpnDt is
			// midnight; APIPush schedules the work order from it.
			string opndt = currentline.Substring(currentline.IndexOf("Opn Dt") + 6);
			opndt = opndt.Trim();
			todo.WorkOrder.OpnDt = Global.DateFormatter(opndt, false);

		}

		static void Line5678(string currentline, ref ToDo todo, int lineNumber)
		{
			if (lineNumber == 5)
			{
				// Columns count from the trimmed line, since ReadFile trims each line first; the
				// values keep their padding, which FindCustomer trims before comparing. This line
				// must be at least 48 characters long for the number.
				todo.Customer.Name = currentline.Substring(3, 25);
				todo.Customer.Number = currentline.Substring(38, 10);
			}
			if (lineNumber == 6)
			{
				todo.Customer.Addr1 = currentline.Substring(3, 25);
			}
			if (lineNumber == 7)
			{
				todo.Customer.Addr2 = currentline.Substring(3, 25);
			}
			if (lineNumber == 8)
			{
				// The city runs from column 3 up to the comma. The state is the two characters two
				// past the comma, and the zip is up to seven characters five past it, so "X, ST
				// 1234567" fills all three and a line that ends sooner gives a shorter zip.
				int comma = currentline.IndexOf(",");
				int length = currentline.Length - 3;
				todo.Customer.City = (comma == -1) ? "" : currentline.Substring(3, (comma - 3));
				todo.Customer.State = currentline.Substring(currentline.IndexOf(",") + 2, 2);
				todo.Customer.Zip = currentline.Substring((comma + 5), Math.Min(7, currentline.Length - (comma + 5)));
			}

		}

		static void Line11(string currentline, ref ToDo todo)
		{
			// Fixed columns of the trimmed line: make 0–7, model 8–21, serial 22–43, equipment
			// number 42–57 and meter 60–66, so the line needs at least 67 characters.
			todo.Equipment.Make = currentline.Substring(0, 8).Trim();
			todo.Equipment.Model = currentline.Substring(8, 14).Trim();
			todo.Equipment.SerialNumber = currentline.Substring(22, 22).Trim();
			todo.Equipment.EquipmentNumber = currentline.Substring(42, 16).Trim();
			todo.Equipment.MeterReading = currentline.Substring(60, 7).Trim();

			// IsNew is set from this lookup, but APIPush searches again and overwrites it before
			// use.
			todo.Equipment.MID = EquipmentImport.MachineExists(todo.Equipment.SerialNumber);
			if (todo.Equipment.MID == 0)
				todo.Equipment.IsNew = true;
			else
				todo.Equipment.IsNew = false;
		}

		static void CreateAPart(string currentline, ref ToDo todo)
		{
			PartImport part = new PartImport();
			// Quantity is the first token of the line; from column 19 on come the part number up
			// to the first space and the description up to the next double space. With "AB123
			// FILTER ELEMENT  EA" from column 19, the number is "AB123" and the description
			// "FILTER ELEMENT"; text with no double space there throws and fails the whole file.
			string remaining = currentline.Substring(19).Trim();
			part.Number = remaining.Substring(0, remaining.IndexOf(" "));
			remaining = remaining.Substring(remaining.IndexOf(" ")).Trim();
			part.Description = remaining.Substring(0, remaining.IndexOf("  ")).Trim();
			part.Qty = currentline.Substring(0, currentline.IndexOf(" ")).Trim();
			todo.Parts.Add(part);
		}

		static void PMInterval(string currentline, ref ToDo todo, ref bool isSpecial)
		{
			// Any keyed line ends a run of special instruction lines.
			isSpecial = false;
			// The interval is the first token after ": "; the level is set only for a token found
			// in XMLData.IntervalLookup, and the interval only once a level is set.
			string pm = currentline.Substring(currentline.IndexOf(":") + 2);
			pm = pm.Substring(0, pm.IndexOf(" ")).Trim();
			if (XMLData.IntervalLookup.ContainsKey(pm))
				todo.WorkOrder.InspectionLevel = XMLData.IntervalLookup[pm].ToString();
			if (!string.IsNullOrEmpty(todo.WorkOrder.InspectionLevel))
				todo.WorkOrder.InspectionInterval = pm;
			// need to tear apart this string for Inspection Type
			string type = currentline.Substring(currentline.IndexOf(":") + 2);
			// For "PM INTERVAL: A1 PM SERVICE     T" the text after ": " is "A1 PM SERVICE     T";
			// dropping the first token and cutting at the double space leaves "PM SERVICE", and
			// its first word "PM" is the type looked up. Unknown types fall back to the "PM"
			// entry, which throws if missing.
			type = type.Substring(type.IndexOf(" ") + 1).Trim();
			type = type.Substring(0, type.IndexOf("  ") + 1).Trim();
			if (type.IndexOf(" ") > 0)
				type = type.Substring(0, type.IndexOf(" ")).Trim();
			if (InspectionType.ContainsKey(type))
				todo.WorkOrder.InspectionType = InspectionType[type].ToString();
			else
				todo.WorkOrder.InspectionType = InspectionType["PM"].ToString();
			// original
			string orig = currentline.Substring(currentline.IndexOf(":") + 2);
			// Cuts three characters before the "  T" marker: in "A1 PM SERVICE     T" the marker
			// starts at 16, keeping "A1 PM SERVICE".
			orig = orig.Substring(0, (orig.IndexOf("  T") - 3)).Trim();
			todo.WorkOrder.CodeAndDescriptionOriginal = orig;
		}

		static void EmpID(string currentline, ref ToDo todo, ref bool isSpecial)
		{
			isSpecial = false;
			// The employee ID is the token after ": ", later matched against User.Number in
			// APIPush.
			string empID = currentline.Substring(currentline.IndexOf(":") + 2);
			empID = empID.Substring(0, empID.IndexOf(" ")).Trim();
			todo.WorkOrder.TechnicianUserID = empID;
		}

		static void PromiseDate(string currentline, ref ToDo todo, ref bool isSpecial)
		{
			isSpecial = false;
			// The date token is parsed without a time, so it must look like "05MAR2023"; ReadFile
			// sets ScheduledStartDate to now when no such line appears.
			string sched = currentline.Substring(currentline.IndexOf(":") + 2);
			sched = sched.Substring(0, sched.IndexOf(" ")).Trim();
			todo.WorkOrder.ScheduledStartDate = Global.DateFormatter(sched, false);
		}

		static void SpecialInstructions(string currentline, ref ToDo todo, ref bool isSpecial, ref StringBuilder sb)
		{
			// Opens a run: later " T" lines with no keyword add their text to sb until a keyed
			// line or a line without the trailing " T" ends it.
			isSpecial = true;
			string special = currentline.Substring(currentline.IndexOf(":") + 2);
			// Drops the character just before the "  T" marker, then trims.
			special = special.Substring(0, special.IndexOf("  T") - 1).Trim();
			sb.Append(special);
		}

		static void Line14AndUp(string currentline, ref ToDo todo, ref bool isSpecial, ref StringBuilder sb)
		{
			// Lines ending in " T" carry labeled values and are matched by keyword in this order,
			// first match wins; other lines may be part lines.
			if (currentline.EndsWith(" T") == true)
			{
				if (currentline.Contains("PM LEVEL"))
					isSpecial = false;
				else if (currentline.Contains("PM INTERVAL"))
					PMInterval(currentline, ref todo, ref isSpecial);
				else if (currentline.Contains("EMPID"))
					EmpID(currentline, ref todo, ref isSpecial);
				else if (currentline.Contains("PROMISE DATE"))
					PromiseDate(currentline, ref todo, ref isSpecial);
				else if (currentline.Contains("SPECIAL INSTRUCTIONS"))
					SpecialInstructions(currentline, ref todo, ref isSpecial, ref sb);
				else
				{
					if (isSpecial)
					{
						// Continuation text runs up to one character before "  T" and is joined to
						// sb with a single space.
						string special = currentline.Substring(0, (currentline.IndexOf("  T") - 1)).Trim();
						sb.Append(string.Format(" {0}", special));
					}
				}
			}
			else
			{
				isSpecial = false;
				// A part needs an integer first token below 100 and no "HR" in the line: "2 ..."
				// is a part, "150 ..." and "1 LABOR 1.5 HR" are not. A line with no space uses its
				// first character as the token.
				int part = 0;
				if (currentline.Length > 0)
				{
					string linenumber = currentline.Substring(0, (currentline.IndexOf(" ") == -1) ? 1 : currentline.IndexOf(" ")).Trim();
					if (int.TryParse(linenumber, out part))
						if (part < 100 & !currentline.Contains("HR"))
						{
							CreateAPart(currentline, ref todo);
						}
				}
			}
		}
		#endregion


		static Customer FindCustomer(string name)
		{
			// Compares trimmed names exactly; with several matches the last in the list wins, and
			// customers appended by CreateNewCustomer sit at its end.
			List<Customer> customers = _customers.FindAll(x => x.Name.Trim() == name.Trim());
			if (customers.Count > 1)
				return customers[customers.Count - 1];
			else if (customers.Count == 1)
				return customers[0];
			else
				return null;
		}

		/// <summary>
		/// Posts the customer and returns the service's copy, which is added to _customers. -1 is
		/// the user ID on every record this importer writes.
		/// </summary>
		static Customer CreateNewCustomer(ToDo todo)
		{
			Customer cust = new Customer();
			cust.Name = todo.Customer.Name;
			cust.Address = todo.Customer.Addr1;
			cust.Address2 = todo.Customer.Addr2;
			cust.City = todo.Customer.City;
			cust.State = todo.Customer.State;
			cust.CreateDate = DateTime.Now;
			cust.CreateUserID = -1;
			cust.UpdateDate = DateTime.Now;
			cust.UpdateUserID = -1;
			cust.IsActive = true;
			cust.Number = todo.Customer.Number;
			cust.ZipCode = todo.Customer.Zip;

			string json = Serialize.ToJson(cust);
			cust = _rservice.PostRest<Customer>(json, "customers.svc");
			// A null reply is not cached and is returned as is.
			if (cust != null) _customers.Add(cust);

			return cust;
		}

		static Model CreateNewModel(Product defaultP, ToDo todo)
		{
			Model nm = new Model();
			nm.Name = todo.Equipment.Model.Trim();
			nm.IsActive = true;
			nm.CreateDate = DateTime.Now;
			nm.CreateUserID = -1;
			nm.UpdateDate = DateTime.Now;
			nm.UpdateUserID = -1;
			nm.Product = defaultP;
			// Make
			Make make = _makes.Where(x => x.Name.Trim() == todo.Equipment.Make.Trim()).FirstOrDefault();
			if (make == null)
			{
				make = new Make();
				make.Name = todo.Equipment.Make.Trim();
				make.CreateDate = DateTime.Now;
				make.CreateUserID = -1;
				make.UpdateDate = DateTime.Now;
				make.UpdateUserID = -1;
				make.IsActive = true;
				make.Description = todo.Equipment.Make.Trim();

				string json = Serialize.ToJson<Make>(make);
				make = _rservice.PostRest<Make>(json, "makes.svc");
				if (make != null) _makes.Add(make);
			}
			nm.Make = make;

			// Add new model
			string json1 = Serialize.ToJson<Model>(nm);
			// The new model is posted with the product passed in and the make settled above.
			nm = _rservice.PostRest<Model>(json1, "models.svc");
			if (nm != null) _models.Add(nm);

			return nm;
		}

		static Equipment CreateNewMachine(Model mdl, Customer cust, ToDo todo)
		{
			Equipment equipment = new Equipment();
			equipment.Model = mdl;
			equipment.Make = mdl.Make;
			equipment.Product = mdl.Product;
			// Fields the printout lacks are sent as null, the manufacturer year is a fixed "2000",
			// and the serial also serves as the description.
			equipment.BarcodeID = null;
			equipment.CreateDate = DateTime.Now;
			equipment.UpdateDate = DateTime.Now;
			equipment.UpdateUserID = -1;
			equipment.CreateUserID = -1;
			equipment.Description = todo.Equipment.SerialNumber;
			equipment.IsActive = true;
			equipment.LastServiceDate = null;
			equipment.Location = null;
			equipment.ManufacturerYear = "2000";
			equipment.MeterReading = todo.Equipment.MeterReading;
			equipment.Number = todo.Equipment.EquipmentNumber;
			equipment.Odometer = null;
			equipment.SerialNumber = todo.Equipment.SerialNumber;
			equipment.Customer = cust;
			string json = Serialize.ToJson<Equipment>(equipment);
			// The service's returned object, not the local one, goes on the work order.
			equipment = _rservice.PostRest<Equipment>(json, "Equipments.svc");
			return equipment;
		}



		/// <summary>
		/// Sends the serial as the "search" parameter; EquipmentImport.MachineExists and APIPush
		/// both filter the results for an exact serial.
		/// </summary>
		static List<Equipment> FindMachines(string serial)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data.Add("search", serial);
			List<Equipment> equipment = _rservice.RestGet<Equipment>("equipments.svc", data);
			return equipment;
		}

		static void APIPush(ref ToDo todo)
		{
			Equipment equipment = new Equipment();
			string strModel = todo.Equipment.Model.Trim();
			// Get default model
			Model model = _models.Find(x => x.Name.Trim() == strModel);
			// The product with ID 14 is what CreateNewModel gets for any new model.
			Product defaultP = _products.Find(x => x.ID == 14);
			// GET CUSTOMER
			Customer customer = FindCustomer(todo.Customer.Name);
			if (customer == null)
				customer = CreateNewCustomer(todo);
			// *****  check if the machine already exists
			List<Equipment> machines = FindMachines(todo.Equipment.SerialNumber);
			// The search also returns near matches, so only an exact serial is a known machine.
			todo.Equipment.IsNew = !machines.Select(x => x.SerialNumber).Contains(todo.Equipment.SerialNumber.Trim());
			if (todo.Equipment.IsNew)
			{
				if (model == null)
				{
					// For model "X200B" the prefix is "X200", and the highest-ID cached model
					// whose name contains it is used; an empty model name makes Substring throw.
					string sModel = todo.Equipment.Model.Trim().Substring(0, todo.Equipment.Model.Length - 1);
					model = _models.Where(x => x.Name.Contains(sModel)).OrderBy(x => x.ID).LastOrDefault();
					// A new model is posted first, and the machine is made with it.
					if (model == null)
						model = CreateNewModel(defaultP, todo);
					equipment = CreateNewMachine(model, customer, todo);
				}
				else
				{
					equipment = CreateNewMachine(model, customer, todo);
				}
			}
			else
			{
				string eqSerial = todo.Equipment.SerialNumber.Trim();
				List<Equipment> matches = machines.FindAll(x => x.SerialNumber == eqSerial);
				// The last exact match is used; its Customer is set on the object that goes into
				// the work order, and the machine is not posted again here.
				equipment = matches[matches.Count - 1];
				equipment.Customer = customer;
			}
			// Get Template
			string il = todo.WorkOrder.InspectionLevel.Trim();
			string it = todo.WorkOrder.InspectionType.Trim();
			string eqmdl = todo.Equipment.Model.Trim();
			Template template = _templates.Find(x => x.InspectionLevel.ID == Convert.ToInt32(il) &&
									 x.InspectionType.ID == Convert.ToInt32(it) &&
									 x.Name == eqmdl);

			if (template == null)
			{
				// Same prefix rule as for models: the last character of the model is dropped and
				// the highest-ID template with that level and type whose name contains the prefix
				// is taken.
				string prefix = todo.Equipment.Model.Trim();
				prefix = prefix.Substring(0, prefix.Length - 1);
				template = _templates.Where(x => x.InspectionLevel.ID == Convert.ToInt32(il) &&
									 x.InspectionType.ID == Convert.ToInt32(it) &&
									 x.Name.Contains(prefix)).OrderBy(x => x.ID).LastOrDefault();
				if (template == null || template.ID == 0)
				{
					todo.Success = false;
					todo.Validation = todo.Validation + " No template for this model.";
				}
			}


			// create work order
			string tuid = todo.WorkOrder.TechnicianUserID.Trim();
			// An unmatched ID leaves the technician null.
			User user = _users.Find(x => x.Number == tuid);

			WorkOrder wo = new WorkOrder();
			wo.Number = todo.WorkOrder.Number;
			wo.Technician = user;
			wo.Reason = _reason;
			wo.Priority = _priority;
			wo.Status = _status;
			wo.CreateDate = DateTime.Now;
			wo.CreateUserID = -1;
			// equipment
			wo.Equipment = equipment;
			// customer
			wo.Customer = customer;

			string meter = todo.Equipment.MeterReading;
			// An empty or non-numeric meter throws FormatException here, before the work order is
			// posted, though the customer, make, model or machine may already be posted.
			wo.MeterReading = Convert.ToDecimal(meter);
			// Scheduled for the open date, ending one day later.
			wo.ScheduledStartDate = todo.WorkOrder.OpnDt;
			wo.ScheduledEndDate = todo.WorkOrder.OpnDt.AddDays(1);
			wo.UpdateDate = DateTime.Now;
			wo.UpdateUserID = -1;

			string json = Serialize.ToJson<WorkOrder>(wo);
			wo = _rservice.PostRest<WorkOrder>(json, "workorders.svc");
			// This marks only that the work order posted. The template and inspection steps below
			// set the outcome.
			if (wo.ID != 0)
				todo.Success = true;

			// if no current template and onder was created
			if ((template == null || template.ID == 0) == true)
			{
				todo.Validation = string.Format("Work Order {0} was created but there is no template matching model # {1}", wo.Number, model?.Name ?? eqmdl);
				todo.Success = false;
			}
			else
			{
				// Call RALRETRA inspection web method
				// inspections/{"GET" || "POST"}/create/[templateID]/[workorderID]/[UserID]/
				Dictionary<string, string> data = new Dictionary<string, string>();
				// With template 12 and work order 345 the segment is "12/345/-1", where -1 is the
				// importer's user ID.
				data.Add("create", string.Format("{0}/{1}/{2}", template.ID, wo.ID, -1));
				Inspection current = _rservice.RestGet<Inspection>(true, "inspections.svc", data);
				// Call RALRETRA inspection web method
				data["create"] = string.Format("{0}/{1}/{2}", 1691, wo.ID, -1);
				_rservice.RestGet<Inspection>(true, "inspections.svc", data);
				// The outcome rests on the first inspection alone.
				if (current != null && current.ID != 0)
				{
					todo.Success = true;
				}
				else
				{
					todo.Success = false;
					todo.Validation = string.Format("Work Order {0} was created but its inspection was not", wo.Number);
				}
			}
		}



		static void ReadFile(ref ToDo todo)
		{
			todo.PathToFile = Path.Combine(Global.StorageDir, todo.FileName);
			todo.Customer = new CustomerImport();
			todo.WorkOrder = new WorkOrderImport();
			todo.Equipment = new EquipmentImport();
			todo.Parts = new List<PartImport>();
			bool special = false;
			StringBuilder sb = new StringBuilder();
			// Counts the file's non-empty lines, starting at 1.
			int line = 1;
			try
			{
				List<string> filelines = ReadFileLines(todo.PathToFile);
				string[] lines = RemoveWhiteSpace(ref filelines);
				for (int a = 0; a < lines.Length; a++)
				{
					string currentline = lines[a].Trim();
					// A page header runs to its page number at column 78; a shorter line that
					// holds "Page" is no header.
					if (currentline.Contains("Page") && currentline.Length >= 78 && (currentline.Substring(78).Trim() != "1"))
						line = 18;
					else if (currentline.Contains("Page") && currentline.Length >= 78 && (currentline.Substring(78).Trim() == "1"))
						line = 1;
					// A header on page 1 sets the counter to 1 and is itself read by Line1; any
					// other page's header sets it to 18, past the fixed blocks, so that page is
					// read only by Line14AndUp. Counter values 3, 4, 9, 10 and 12 to 14 have no
					// handler.
					switch (line)
					{
						case 1:
							Line1(currentline, ref todo);
							break;
						case 2:
							Line2(currentline, ref todo);
							break;
						case 5:
						case 6:
						case 7:
						case 8:
							Line5678(currentline, ref todo, line);
							break;
						case 11:
							Line11(currentline, ref todo);
							break;
						default:
							break;
					}
					// Everything else
					if (line > 14)
					{
						Line14AndUp(currentline, ref todo, ref special, ref sb);
					}
					line++;
				}
				// A printout without a PROMISE DATE line gets the import time.
				if (todo.WorkOrder.ScheduledStartDate == DateTime.MinValue)
					todo.WorkOrder.ScheduledStartDate = DateTime.Now;
				// A placeholder part with empty fields is added when none were read, so Parts is
				// never empty after reading.
				if (todo.Parts.Count == 0)
				{
					PartImport p = new PartImport();
					p.Description = string.Empty;
					p.Qty = string.Empty;
					p.Number = string.Empty;
					todo.Parts.Add(p);
				}
				APIPush(ref todo);
			}
			catch (Exception ex)
			{
				// Validation is replaced by the message, dropping any text set before.
				Console.WriteLine(ex.Message);
				todo.Success = false;
				todo.Validation = ex.Message;
			}
		}

		#region public methods
		public static void BeginImport(List<ToDo> todos)
		{
			for (int a = 0; a < todos.Count; a++)
			{
				ToDo todo = todos[a];

				XMLData.BuildIntervalLookup();
				GetInspectionTypes();
				ReadFile(ref todo);
				todos[a] = todo;
			}
		}

		public static void GetInspectionTypes()
		{
			// Names must be unique: Dictionary.Add throws ArgumentException on a repeated name.
			List<InspectionType> types = _rservice.RestGet<InspectionType>("inspectiontypes.svc", null);
			InspectionType = new Dictionary<string, int>();
			foreach (InspectionType i in types)
			{
				InspectionType.Add(i.Name, i.ID);
			}
		}

		public static void BuildDefaults()
		{
			// Remote picks RemoteService over LocalService; the address is set before the
			// RESTService is created.
			if (Global.Settings.Remote)
				_serviceUrl = Global.Settings.Garvaria.RemoteService;
			else
				_serviceUrl = Global.Settings.Garvaria.LocalService;
			_rservice = new RESTService();
			// Each list is fetched once here and afterwards changes only by the additions this
			// class makes after its own posts.
			_customers = _rservice.RestGet<Customer>("customers.svc", null);
			_makes = _rservice.RestGet<Make>("makes.svc", null);
			_products = _rservice.RestGet<Product>("products.svc", null);
			_models = _rservice.RestGet<Model>("models.svc", null);
			_inspectionTypes = _rservice.RestGet<InspectionType>("inspectionTypes.svc", null);
			_templates = _rservice.RestGet<Template>("templates.svc", null);
			_users = _rservice.RestGet<User>("users.svc", null);
			// Fixed status, priority and reason put on every work order APIPush posts.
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

		#endregion
	}


}

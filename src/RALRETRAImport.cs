using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using importer.RestObjects;
using importer.ImportObjects;
using System.Linq;
using RestSharp;

namespace importer
{
    public class RALRETRAImport
    {
        #region Private Props

        private static string _serviceUrl;
        private static RESTService _rservice;

        /// <summary>
        /// Caches filled by BuildDefaults; CreateNewCustomer and CreateNewModel append what they
        /// post, so later files in the same run match those records instead of posting them again.
        /// </summary>
        private static List<Customer> _customers;
        private static List<Make> _makes;
        private static List<Product> _products;
        private static List<Model> _models;
        private static List<InspectionType> _inspectionTypes;
        private static List<Template> _templates;
        private static List<User> _users;
        /// <summary>
        /// Fixed status, priority and reason attached to every work order this class posts.
        /// </summary>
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

        /// <summary>
        /// Maps an inspection type name to its ID; GetInspectionTypes rebuilds it, and PMInterval
        /// falls back to its "PM" entry, which must exist or the lookup throws.
        /// </summary>
        public static Dictionary<string, int> InspectionType;
        #endregion

        /// <summary>
        /// Trims the whole text, removes every carriage return and splits on '\n', so "A\r\n\r\nB"
        /// becomes "A", "", "B"; RemoveWhiteSpace drops the empty entry afterwards.
        /// </summary>
        private static List<string> ReadFileLines(string file)
        {
            List<string> lines = new List<string>();
            //read file to a string
            string alldata = string.Empty;
            using (StreamReader reader = new StreamReader(file))
            {
                alldata = reader.ReadToEnd().Trim();
                alldata = alldata.Replace("\r\r\r", "");
                alldata = alldata.Replace("\r\r", "");
                alldata = alldata.Replace("\r", "");
                reader.Close();
            }
            string[] textLines = alldata.Trim().Split('\n');
            lines.AddRange(textLines);
            return lines;
        }

        /// <summary>
        /// Walks backward so that RemoveAt never shifts an index still to be visited; it changes
        /// the caller's list and returns a copy as an array. Only empty entries go: a line of
        /// spaces stays and trims to "" later, still counting as a line number.
        /// </summary>
        private static string[] RemoveWhiteSpace(ref List<string> filelines)
        {
            for (int i = filelines.Count - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(filelines[i]))
                {
                    filelines.RemoveAt(i);
                }
            }
            return filelines.ToArray();
        }

        #region "PDF PARSER"

        /// <summary>
        /// The date runs from column 5 to two characters before the "*"; for "xxxxxABCDE *" the
        /// star is at 11, so Substring(5, 5) gives "ABCDE". A line with no "*" gives a negative
        /// length and throws.
        /// </summary>
        private static void Line1(string currentline, ref ToDo todo)
        {
            string delDate = currentline.Substring(5, currentline.IndexOf("*") - 6);
            delDate = delDate.Trim();
            // One Replace pass: two spaces become one, but three spaces only become two.
            delDate = delDate.Replace("  ", " ");
            todo.WorkOrder.CreateDate = Global.DateFormatter(delDate, true);
        }

        /// <summary>
        /// Each field is read at a fixed width after its label (12 characters after "Work Order",
        /// 25 after "Seg."), so the line must be long enough past each label or Substring throws;
        /// the open date is everything after "Opn Dt".
        /// </summary>
        private static void Line2(string currentline, ref ToDo todo)
        {
            //wo number
            string wo = currentline.Substring(currentline.IndexOf("Work Order") + 10, 12);
            wo = wo.Trim();
            todo.WorkOrder.Number = wo;
            todo.WorkOrderNumber = wo;

            string seg = currentline.Substring(currentline.IndexOf("Seg.") + 4, 25);
            seg = seg.Trim();
            todo.WorkOrder.Segment = seg;

            //opn dt
            string opendt = currentline.Substring(currentline.IndexOf("Opn Dt") + 6);
            opendt = opendt.Trim();
            todo.WorkOrder.OpnDt = Global.DateFormatter(opendt, false);
        }
        private static void Line5678(string currentline, ref ToDo todo, int lineNumber)
        {
            if (lineNumber == 5)
            {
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
                int comma = currentline.IndexOf(",");
                int strlen = currentline.Length;
                todo.Customer.City = comma == -1 ? "" : currentline.Substring(3, comma - 3);
                todo.Customer.State = currentline.Substring(currentline.IndexOf(",") + 2, 2);
                // Zip starts 5 past the comma, which leaves room for ", ST" and a space, and runs
                // at most 7 characters, fewer where the line ends first. Example: "CT Ames, IA
                // 50010" gives "50010" from index 12.
                todo.Customer.Zip = currentline.Substring(comma + 5, Math.Min(7, strlen - (comma + 5)));
            }
        }
        /// <summary>
        /// Columns are fixed, and the line must reach column 67 for the meter reading.
        /// MachineExists sets a first IsNew value here, but APIPush later replaces IsNew with its
        /// own exact-serial search.
        /// </summary>
        private static void Line11(string currentline, ref ToDo todo)
        {
            todo.Equipment.Make = currentline.Substring(0, 8).Trim();
            todo.Equipment.Model = currentline.Substring(8, 14).Trim();
            todo.Equipment.SerialNumber = currentline.Substring(22, 22).Trim();
            todo.Equipment.EquipmentNumber = currentline.Substring(42, 16).Trim();
            todo.Equipment.MeterReading = currentline.Substring(60, 7).Trim();
            todo.Equipment.MID = EquipmentImport.MachineExists(todo.Equipment.SerialNumber);
            if (todo.Equipment.MID == 0)
            {
                todo.Equipment.IsNew = true;
            }
            else
            {
                todo.Equipment.IsNew = false;
            }

        }

        /// <summary>
        /// Quantity is the first token of the line; the part number is the first token from column
        /// 19, and the description runs until the next double space. Example: "2" then, at column
        /// 19, "ABC123 FILTER ELEMENT  1.00" gives Qty "2", Number "ABC123" and Description "FILTER
        /// ELEMENT". A description without a following double space throws.
        /// </summary>
        private static void CreateAPart(string currentline, ref ToDo todo)
        {
            PartImport partImport = new PartImport();

            string partLine = currentline.Substring(19).Trim();

            partImport.Number = partLine.Substring(0, partLine.IndexOf(" "));
            partLine = partLine.Substring(partLine.IndexOf(" ")).Trim();
            partImport.Description = partLine.Substring(0, partLine.IndexOf("  ")).Trim();
            partImport.Qty = currentline.Substring(0, currentline.IndexOf(" ")).Trim();

            todo.Parts.Add(partImport);
        }

        /// <summary>
        /// After ": " the first token is the interval code and the second is the inspection type
        /// name; for "PM INTERVAL: 250 PM  ..." these are "250" and "PM".
        /// </summary>
        private static void PMInterval(string currentline, ref ToDo todo, ref bool isSpecial)
        {
            isSpecial = false;
            string val = currentline.Substring(currentline.IndexOf(":") + 2);
            val = val.Substring(0, val.IndexOf(" ")).Trim();
            // The interval code becomes the inspection level only when the lookup knows it;
            // InspectionInterval is set whenever some level is present, even one set by an earlier
            // line.
            if (XMLData.IntervalLookup.ContainsKey(val))
            {
                todo.WorkOrder.InspectionLevel = XMLData.IntervalLookup[val].ToString();
            }
            if (!string.IsNullOrEmpty(todo.WorkOrder.InspectionLevel))
            {
                todo.WorkOrder.InspectionInterval = val;
            }

            string val2 = currentline.Substring(currentline.IndexOf(":") + 2);
            val2 = val2.Substring(val2.IndexOf(" ") + 1).Trim();
            // With no double space after the type token, IndexOf gives -1, the +1 makes the length
            // 0, val2 becomes "", and the "PM" fallback is used.
            val2 = val2.Substring(0, val2.IndexOf("  ") + 1).Trim();
            if (val2.IndexOf(" ") > 0)
            {
                val2 = val2.Substring(0, val2.IndexOf(" ")).Trim();
            }
            if (InspectionType.ContainsKey(val2))
            {
                todo.WorkOrder.InspectionType = InspectionType[val2].ToString();
            }
            else
            {
                todo.WorkOrder.InspectionType = InspectionType["PM"].ToString();
            }

            //inspection interval = everything left in the line up to the final T
            string origDescription = currentline.Substring(currentline.IndexOf(":") + 2);
            origDescription = origDescription.Substring(0, origDescription.IndexOf("  T") - 3).Trim();
            todo.WorkOrder.CodeAndDescriptionOriginal = origDescription;
            todo.InspectionInterval = origDescription;
        }

        /// <summary>
        /// The first token after ": " is stored as the technician ID, which APIPush matches against
        /// each user's Number; because every line routed here ends in " T", a space always follows
        /// the token.
        /// </summary>
        private static void EmpID(string currentline, ref ToDo todo, ref bool isSpecial)
        {
            isSpecial = false;
            string technicianEmpId = currentline.Substring(currentline.IndexOf(":") + 2);
            technicianEmpId = technicianEmpId.Substring(0, technicianEmpId.IndexOf(" ")).Trim();
            todo.WorkOrder.TechnicianUserID = technicianEmpId;
        }

        /// <summary>
        /// APIPush schedules the work order from the open date, so this value only sets the work
        /// order import's ScheduledStartDate, which ReadFile defaults to now when it stays unset.
        /// </summary>
        private static void PromiseDate(string currentline, ref ToDo todo, ref bool isSpecial)
        {
            isSpecial = false;
            string val = currentline.Substring(currentline.IndexOf(":") + 2);
            val = val.Substring(0, val.IndexOf(" ")).Trim();
            todo.WorkOrder.ScheduledStartDate = Global.DateFormatter(val, false);
        }

        /// <summary>
        /// Setting isSpecial makes later " T" lines with no known label append to the same
        /// instructions text; the text stops one character before the "  T" marker.
        /// </summary>
        private static void SpecialInstructions(string currentline, ref ToDo todo, ref bool isSpecial, ref System.Text.StringBuilder sb)
        {
            isSpecial = true;

            string val = currentline.Substring(currentline.IndexOf(":") + 2);
            val = val.Substring(0, val.IndexOf("  T") - 1).Trim();
            sb.Append(val);
        }

        /// <summary>
        /// Routes detail lines. A line ending in " T" is a labelled text line, and labels are
        /// tested in this order, so a line holding both "PM LEVEL" and "PM INTERVAL" is taken as a
        /// level line and ignored. Every label except SPECIAL INSTRUCTIONS ends a running
        /// special-instruction block. Any other line also ends the block and may be a part.
        /// </summary>
        private static void Line14AndUp(string currentline, ref ToDo todo, ref bool isSpecial, ref System.Text.StringBuilder sb)
        {

            if (currentline.EndsWith(" T"))
            {
                if (currentline.Contains("PM LEVEL"))
                {
                    isSpecial = false;
                }
                else if (currentline.Contains("PM INTERVAL"))
                {
                    PMInterval(currentline, ref todo, ref isSpecial);
                }
                else if (currentline.Contains("EMPID"))
                {
                    EmpID(currentline, ref todo, ref isSpecial);
                }
                else if (currentline.Contains("PROMISE DATE"))
                {
                    PromiseDate(currentline, ref todo, ref isSpecial);
                }
                else if (currentline.Contains("SPECIAL INSTRUCTIONS"))
                {
                    SpecialInstructions(currentline, ref todo, ref isSpecial, ref sb);
                }
                else if (isSpecial)
                {
                    // Continuation text of special instructions is joined with a single leading
                    // space.
                    string val = currentline.Substring(0, currentline.IndexOf("  T") - 1).Trim();
                    sb.Append(string.Format(" {0}", val));
                }
            }
            else
            {
                isSpecial = false;
                //check for a part
                int number = 0;
                // Lines of spaces were trimmed to "" by ReadFile and are skipped here.
                if (currentline.Length > 0)
                {
                    // A part line starts with an integer below 100 and contains no "HR": "2
                    // ABC..." qualifies, while "120 ..." and "1 HR LABOR" do not. A line without
                    // spaces is tested on its first character only.
                    if (int.TryParse(currentline.Substring(0, currentline.IndexOf(" ") == -1 ? 1 : currentline.IndexOf(" ")).Trim(), out number) && (number < 100 && !currentline.Contains("HR")))
                    {
                        CreateAPart(currentline, ref todo);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Matches trimmed names exactly; when the cache holds duplicates, the last one in list
        /// order is returned, and null means no match.
        /// </summary>
        private static Customer FindCustomer(string name)
        {
            List<Customer> elements =
                RALRETRAImport._customers.FindAll(delegate(Customer x) { return x.Name.Trim() == name.Trim(); });

            if (elements.Count > 1)
            {
                return elements[elements.Count - 1];
            }
            else if (elements.Count == 1)
            {
                return elements[0];
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Posts a customer built from the parsed fields, with -1 as the create and update user IDs
        /// as elsewhere in this class. The result may be null, in which case APIPush carries a null
        /// customer into the work order.
        /// </summary>
        private static Customer CreateNewCustomer(ToDo todo)
        {
            Customer customer = new Customer();
            customer.Name = todo.Customer.Name;
            customer.Address = todo.Customer.Addr1;
            customer.Address2 = todo.Customer.Addr2;
            customer.City = todo.Customer.City;
            customer.State = todo.Customer.State;
            customer.CreateDate = DateTime.Now;
            customer.CreateUserID = -1;
            customer.UpdateDate = DateTime.Now;
            customer.UpdateUserID = -1;
            customer.IsActive = true;
            customer.Number = todo.Customer.Number;
            customer.ZipCode = todo.Customer.Zip;

            string businessObj = Serialize.ToJson(customer);
            Customer newCustomer = _rservice.PostRest<Customer>(businessObj, "customers.svc");
            // Cached, so a later file of this pass finds the customer.
            if (newCustomer != null) _customers.Add(newCustomer);

            return newCustomer;
        }

        /// <summary>
        /// Posts a model under the given product, reusing a cached make whose trimmed name matches
        /// or posting a new make first.
        /// </summary>
        private static Model CreateNewModel(Product defaultP, ToDo todo)
        {
            Model model = new Model();
            model.Name = todo.Equipment.Model.Trim();
            model.IsActive = true;
            model.CreateDate = DateTime.Now;
            model.CreateUserID = -1;
            model.UpdateDate = DateTime.Now;
            model.UpdateUserID = -1;
            model.Product = defaultP;

            Make tmpMake = _makes.Where(x => x.Name.Trim() == todo.Equipment.Make.Trim()).FirstOrDefault();
            if (tmpMake == null)
            {
                tmpMake = new Make();
                tmpMake.Name = todo.Equipment.Make.Trim();
                tmpMake.CreateDate = DateTime.Now;
                tmpMake.CreateUserID = -1;
                tmpMake.UpdateDate = DateTime.Now;
                tmpMake.UpdateUserID = -1;
                tmpMake.IsActive = true;
                tmpMake.Description = todo.Equipment.Make.Trim();

                string makeObj = Serialize.ToJson(tmpMake);
                tmpMake = _rservice.PostRest<Make>(makeObj, "makes.svc");
                if (tmpMake != null) _makes.Add(tmpMake);
            }

            model.Make = tmpMake;

            string businessObj = Serialize.ToJson(model);

            Model modelResult = _rservice.PostRest<Model>(businessObj, "models.svc");
            // The new make and model are cached, so a later file of this pass reuses them.
            if (modelResult != null) _models.Add(modelResult);

            return modelResult;
        }

        /// <summary>
        /// The machine takes its make and product from the model, so mdl must not be null. Its
        /// description is the serial number, and the posted result is not added to any cache.
        /// </summary>
        private static Equipment CreateNewMachine(Model mdl, Customer cust, ToDo todo)
        {
            Equipment eq = new Equipment();
            eq.Model = mdl;
            eq.Make = mdl.Make;
            eq.Product = mdl.Product;

            eq.BarcodeID = null;
            eq.CreateDate = DateTime.Now;
            eq.UpdateDate = DateTime.Now;
            eq.UpdateUserID = -1;
            eq.CreateUserID = -1;
            eq.Description = todo.Equipment.SerialNumber;
            eq.IsActive = true;
            eq.LastServiceDate = null;
            eq.Location = null;
            eq.ManufacturerYear = "2000";
            eq.MeterReading = todo.Equipment.MeterReading;
            eq.Number = todo.Equipment.EquipmentNumber;
            eq.Odometer = null;
            eq.SerialNumber = todo.Equipment.SerialNumber;

            //get the current customer
            eq.Customer = cust;

            string businessObj = Serialize.ToJson(eq);

            Equipment eqResult = _rservice.PostRest<Equipment>(businessObj, "Equipments.svc");

            return eqResult;
        }

        /// <summary>
        /// Returns whatever the service's search gives for the serial; APIPush then filters it to
        /// exact matches.
        /// </summary>
        internal static List<Equipment> FindMachines(string serial)
        {
            Dictionary<string, string> additionalParams = new Dictionary<string, string>();
            additionalParams.Add("search", serial);
            return _rservice.RestGet<Equipment>("equipments.svc", additionalParams);
        }

        /// <summary>
        /// Resolves the customer (cache, else create) and the machine (exact serial match, else
        /// create it under a cached or new model), then finds a template and the technician, posts
        /// the work order, and finally creates and updates the inspection. The work order must be
        /// posted first, because the inspection request needs its ID.
        /// </summary>
        private static void APIPush(ref ToDo todo)
        {
            Equipment eq = new Equipment();

            string strModel = todo.Equipment.Model.Trim();

            Model model = _models.Find(x => x.Name.Trim() == strModel);

            // The product with ID 14, null if it is not cached, becomes the product of any model
            // created below.
            Product prod = _products.Find(x => x.ID == 14);

            Customer customer = FindCustomer(todo.Customer.Name);
            if (customer == null)
            {
                customer = CreateNewCustomer(todo);
            }

            List<Equipment> eqResult = FindMachines(todo.Equipment.SerialNumber);

            // The search also returns near matches, so the machine is new unless one has exactly
            // this serial.
            todo.Equipment.IsNew = !eqResult.Select(x => x.SerialNumber).Contains(todo.Equipment.SerialNumber.Trim());
            if (todo.Equipment.IsNew)
            {
                if (model == null)
                {
                    // Line11 already trimmed the model, so both lengths agree. "ABC123X" becomes
                    // "ABC123", and the cached model with the highest ID whose name contains that
                    // text is used; an empty model string throws here.
                    string sModel = todo.Equipment.Model.Trim().Substring(0, todo.Equipment.Model.Length - 1);
                    model = _models.Where(x => x.Name.Contains(sModel)).OrderBy(x => x.ID).LastOrDefault();
                    if (model == null)
                    {
                        // The new model gets the new machine too.
                        model = CreateNewModel(prod, todo);
                        eq = CreateNewMachine(model, customer, todo);
                    }
                    else
                    {
                        eq = CreateNewMachine(model, customer, todo);
                    }
                }
                else
                {
                    eq = CreateNewMachine(model, customer, todo);
                }
            }
            else
            {
                string eqSerial = todo.Equipment.SerialNumber.Trim();
                List<Equipment> eqList = eqResult.FindAll(x => x.SerialNumber == eqSerial);
                // Takes the last exact serial match.
                eq = eqList[eqList.Count - 1];
                // The machine's customer is set to this file's customer before it is embedded in
                // the work order.
                eq.Customer = customer;
            }

            string ilResult = todo.WorkOrder.InspectionLevel.Trim();
            string itResult = todo.WorkOrder.InspectionType.Trim();
            string eqmdl = todo.Equipment.Model.Trim();
            // Both the inspection level and type must parse as integers; the first choice is a
            // template for that level and type whose name equals the model exactly.
            Template template = _templates.Find(x => (x.InspectionLevel.ID == Convert.ToInt32(ilResult) &&
                                                     x.InspectionType.ID == Convert.ToInt32(itResult) &&
                                                     x.Name == eqmdl));
            if (template == null)
            {
                // Fallback: drop the model's last character and take the highest-ID template whose
                // name contains the rest, for example "ABC123" for model "ABC123X".
                string prefix = todo.Equipment.Model.Trim();
                prefix = prefix.Substring(0, prefix.Length - 1);
                template = _templates.Where(x => x.InspectionLevel.ID == Convert.ToInt32(ilResult) &&
                                                 x.InspectionType.ID == Convert.ToInt32(itResult) &&
                                                 x.Name.Contains(prefix)).OrderBy(x => x.ID).LastOrDefault();

                // A missing template is recorded, but the work order is still posted below.
                if (template == null || template.ID == 0)
                {
                    todo.Success = false;
                    todo.Validation = todo.Validation + " No template for this model.";

                }
            }

            //get the technician
            string tuid = todo.WorkOrder.TechnicianUserID.Trim();
            // No matching Number leaves the technician null, and the work order is posted without
            // one.
            User technician = _users.Find(x => x.Number == tuid);

            //create new work order
            WorkOrder wo = new WorkOrder();
            wo.Number = todo.WorkOrder.Number;
            wo.Technician = technician;
            wo.Reason = _reason;
            wo.Priority = _priority;
            wo.Status = _status;
            wo.CreateDate = DateTime.Now;
            wo.CreateUserID = -1;
            wo.Equipment = eq;
            wo.Customer = customer;

            string strMeter = todo.Equipment.MeterReading;
            // An empty or non-numeric meter reading throws here, so the file fails before any work
            // order is posted.
            wo.MeterReading = Convert.ToDecimal(strMeter);
            wo.ScheduledStartDate = todo.WorkOrder.OpnDt;
            // The work order is scheduled for a one-day window starting on the report's open date.
            wo.ScheduledEndDate = todo.WorkOrder.OpnDt.AddDays(1);
            wo.UpdateDate = DateTime.Now;
            wo.UpdateUserID = -1;
            wo.SpecialInstructions = todo.SpecialInstruction;

            string sWorkOrder = Serialize.ToJson(wo);
            wo = _rservice.PostRest<WorkOrder>(sWorkOrder, "workorders.svc");
            // Success is provisional here; the inspection step below can set it back to false.
            if (wo.ID != 0)
            {
                todo.Success = true;
            }
            #region create the inspection

            if (template == null || template.ID == 0)
            {
                // This message replaces any earlier Validation text, and the method stops before
                // any inspection request.
                todo.Validation = string.Format("Work Order {0} was created but there is no template matching model # {1}", wo.Number, model?.Name ?? eqmdl);
                todo.Success = false;
                return;
            }

            Dictionary<string, string> inspectionParams = new Dictionary<string, string>();

            // The create request path is template ID, work order ID and -1; the service answers
            // with the inspection it created.
            string inspectionPath = string.Format("{0}/{1}/{2}", template.ID, wo.ID, -1);
            inspectionParams.Add("create", inspectionPath);
            Inspection ins = _rservice.RestGet<Inspection>(true, "inspections.svc", inspectionParams);
            ins.Interval = todo.InspectionInterval;

            //update the interval in the database
            string insObj = Serialize.ToJson(ins);
            // The inspection is sent back with the report's interval text, and ins is replaced by
            // the service's answer.
            ins = _rservice.PutRest<Inspection>(insObj, "Inspections.svc");

            #endregion

            #region force parts recalc

            // A second create request goes out for the same work order with the fixed ID 1691 in
            // the template position, and its result is discarded.
            inspectionPath = string.Format("{0}/{1}/{2}", 1691, wo.ID, -1);
            inspectionParams["create"] = inspectionPath;
            _rservice.RestGet<Inspection>(true, "inspections.svc", inspectionParams);

            #endregion

            // The final outcome rests on the updated inspection coming back with a non-zero ID.
            if (ins != null && ins.ID != 0)
            {
                todo.Success = true;
            }
            else
            {
                todo.Success = false;
                todo.Validation = string.Format("Work Order {0} was created but its inspection was not", wo.Number);
            }

        }


        private static void UpdateInspectionInterval(int id, string interval)
        {

        }

        private static void ReadFile(ref ToDo todo)
        {
            string inputFilePath = Path.Combine(Global.StorageDir, todo.FileName);
            todo.PathToFile = inputFilePath;

            todo.Customer = new CustomerImport();
            todo.WorkOrder = new WorkOrderImport();
            todo.Equipment = new EquipmentImport();
            todo.Parts = new List<PartImport>();
            bool isSpecial = false;
            System.Text.StringBuilder specialInstructions = new System.Text.StringBuilder();

            int lineNumber = 1;


            try
            {
                List<string> masterFile = ReadFileLines(todo.PathToFile);
                string[] lines = RemoveWhiteSpace(ref masterFile);

                foreach (string line in lines)
                {
                    string currentline = line.Trim();

                    // Page headers reset the counter: page 1 restarts at line 1, and later pages
                    // jump to 18 so detail parsing continues. A header runs to its page number
                    // at column 78, so a shorter line that holds "Page" is no header.
                    if (currentline.Contains("Page") && currentline.Length >= 78 && currentline.Substring(78).Trim() != "1")
                    {
                        lineNumber = 18;
                    }
                    if (currentline.Contains("Page") && currentline.Length >= 78 && currentline.Substring(78).Trim() == "1")
                    {
                        lineNumber = 1;
                    }

                    // A page-1 header is itself numbered 1, so Line1 reads the header line; a
                    // later page's header is numbered 18 and goes to the detail parser.
                    switch (lineNumber)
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
                            Line5678(currentline, ref todo, lineNumber);
                            break;
                        case 11:
                            Line11(currentline, ref todo);
                            break;

                    }

                    if (lineNumber > 14)
                    {
                        Line14AndUp(currentline, ref todo, ref isSpecial, ref specialInstructions);
                    }


                    lineNumber++;
                }

                if (todo.WorkOrder.ScheduledStartDate == DateTime.MinValue)
                {
                    todo.WorkOrder.ScheduledStartDate = DateTime.Now;
                }

                // Guarantees at least one part entry, using empty strings, when the report listed
                // none.
                if (todo.Parts.Count == 0)
                {
                    PartImport p = new PartImport();
                    p.Description = string.Empty;
                    p.Qty = string.Empty;
                    p.Number = string.Empty;
                    todo.Parts.Add(p);
                }

                todo.SpecialInstruction = specialInstructions.ToString();

                APIPush(ref todo);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                todo.Success = false;
                todo.Validation = ex.Message;
            }

        }

        #region public methods
        public static void BeginImport(List<ToDo> todos)
        {

            for (int i = 0; i < todos.Count; i++)
            {
                ToDo todo = todos[i];
                XMLData.BuildIntervalLookup();
                GetInspectionTypes();
                ReadFile(ref todo);
                todos[i] = todo;
            }

        }

        /// <summary>
        /// Needs the REST client from BuildDefaults. Dictionary.Add throws if the service returns
        /// two types with the same name.
        /// </summary>
        public static void GetInspectionTypes()
        {
            List<InspectionType> inspectionTypes = _rservice.RestGet<InspectionType>("inspectiontypes.svc");
            InspectionType = new Dictionary<string, int>();
            foreach (var insType in inspectionTypes)
            {
                InspectionType.Add(insType.Name, insType.ID);
            }
        }

        /// <summary>
        /// Must run before BeginImport: it creates the REST client and loads every cache that the
        /// push methods search, replacing anything left by an earlier run.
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
        #endregion
    }
}

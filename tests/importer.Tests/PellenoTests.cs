/*
 * Runs the pelleno job's mail pass end to end against the Exchange stub and the separately started
 * service. It then checks what reached the service over REST, the replies written to the
 * importer's SentItems, the files moved into success/ or failure/, and the log. Printout builds
 * new attachments by text replacement on the example printout, so they keep its fixed column
 * layout.
 */
using System.Text;
using importer.RestObjects;
using Xunit;

namespace importer.Tests
{
    public class PellenoTests
    {
        private const string Mailbox = "workorders@example.com";
        /// <summary>
        /// Messages go into Mailbox's Inbox, while replies are looked for under this address's
        /// SentItems, because SendAndSaveCopy writes into the impersonated mailbox.
        /// </summary>
        private const string Sent = "importer@example.com";
        private static readonly string Example = Path.Combine(JobSetup.Root, "examples", "pelleno", "mail", Mailbox, "Inbox", "0001", "WO104233.txt");

        /// <summary>
        /// The README's printout with another work order number, customer and machine line.
        /// </summary>
        private static byte[] Printout(string number, string customer, string make, string model, string serial)
        {
            // Each Replace depends on fixed widths: 25 characters for the customer, then 8 for
            // make, 14 for model and 22 for serial. For example "ACME" becomes "ACME" plus four
            // spaces; PadRight never shortens, so a longer value would push the later columns
            // along.
            string text = File.ReadAllText(Example)
                .Replace("104233", number)
                .Replace("IOWA VALLEY FARMS".PadRight(25), customer.PadRight(25))
                .Replace("DEERE   5075E         1LV5075EKJJ400123     ", make.PadRight(8) + model.PadRight(14) + serial.PadRight(22));
            return Encoding.UTF8.GetBytes(text);
        }

        [Fact]
        public async Task OnePassImportsThePrintoutRepliesAndFilesIt()
        {
            using JobSetup job = new JobSetup("pelleno", true);
            string id = job.AddMessage(Mailbox, "RALRETRA printout WO104233", DateTime.Now, ("WO104233.txt", File.ReadAllBytes(Example)));
            RALRETRAImport.BuildDefaults();

            await JobSetup.Pass("RALRETRAWork");

            // The message leaves the Inbox and is found under DeletedItems by the same id, because
            // the stub's Move keeps the folder name.
            Assert.Empty(Directory.GetDirectories(job.Folder(Mailbox, "Inbox")));
            Assert.True((bool)JobSetup.ReadMessage(Path.Combine(job.Folder(Mailbox, "DeletedItems"), id))["IsRead"]);

            RESTService service = new RESTService();
            // Customer and machine are found by the printout's name and serial, so the test does
            // not depend on the ids the service hands out.
            Customer customer = Assert.Single(service.RestGet<Customer>("customers.svc"), c => c.Name.Trim() == "IOWA VALLEY FARMS");
            Equipment machine = Assert.Single(service.RestGet<Equipment>("equipments.svc"), e => e.SerialNumber == "1LV5075EKJJ400123");
            Assert.Equal(10, machine.Model.ID);
            Assert.Equal(customer.ID, machine.Customer.ID);
            WorkOrder workOrder = Assert.Single(service.RestGet<WorkOrder>("workorders.svc"));
            Assert.Equal("104233", workOrder.Number);
            Assert.Equal("1042", workOrder.Technician.Number);
            Assert.Equal(1234m, workOrder.MeterReading);
            Assert.Equal(new DateTime(2026, 1, 6), workOrder.ScheduledStartDate);
            Assert.Equal(new DateTime(2026, 1, 7), workOrder.ScheduledEndDate);
            Assert.Equal("CALL BEFORE ARRIVAL GATE CODE 4411", workOrder.SpecialInstructions);
            Assert.Equal(machine.ID, workOrder.Equipment.ID);
            Assert.Equal(customer.ID, workOrder.Customer.ID);
            List<Inspection> inspections = service.RestGet<Inspection>("inspections.svc");
            Assert.Equal(2, inspections.Count);
            Assert.Contains(inspections, i => i.Interval == "250 PM  250 HOUR SERVICE");

            string reply = Assert.Single(Directory.GetDirectories(job.Folder(Sent, "SentItems")));
            var message = JobSetup.ReadMessage(reply);
            Assert.Equal("WO104233.txt", (string)message["Subject"]);
            Assert.Equal("dispatch@example.com", (string)message["ToRecipients"][0]["Address"]);
            Assert.Equal("importcc@example.com", (string)message["CcRecipients"][0]["Address"]);
            Assert.Equal("RALRETRA File: WO104233.txt Work Order:104233 Was Imported Successfully", (string)message["Body"]);

            // The attachment file is moved from the store folder into success/, not copied.
            Assert.True(File.Exists(Path.Combine(job.Store, "success", "WO104233.txt")));
            Assert.False(File.Exists(Path.Combine(job.Store, "WO104233.txt")));
            Assert.Contains("Work Order: 104233 Successfully Imported from WO104233.txt", File.ReadAllText(job.Log));
        }

        /// <summary>
        /// A known customer and machine are reused, the template falls back to the model minus its
        /// last character, a model with no template still gets its work order and machine but goes
        /// to failure/ with the file sent back, and mail that matches no filter stays unread.
        /// </summary>
        [Fact]
        public async Task ReuseTemplateFallbackNoTemplateAndFilter()
        {
            using JobSetup job = new JobSetup("pelleno", true);
            DateTime now = DateTime.Now;
            job.AddMessage(Mailbox, "RALRETRA WO200001", now, ("WO200001.txt", Printout("200001", "RIVERSIDE GRAIN CO", "DEERE", "6120R", "1RW6120RHKD004567")));
            job.AddMessage(Mailbox, "new work order 200002", now.AddMinutes(-1), ("WO200002.txt", Printout("200002", "RIVERSIDE GRAIN CO", "ACME", "X9000", "AC9000X0001")));
            string other = job.AddMessage(Mailbox, "Lunch on Friday", now.AddMinutes(-2), ("menu.txt", Encoding.UTF8.GetBytes("soup")));
            RALRETRAImport.BuildDefaults();

            await JobSetup.Pass("RALRETRAWork");

            RESTService service = new RESTService();
            Assert.Contains("\"Tractor\"", service.RestGet("products.svc"));
            // A single customer for both work orders shows that the second printout's customer was
            // found rather than created again.
            Assert.Single(service.RestGet<Customer>("customers.svc"));
            // Machine 300 is the known machine, reused by 200001 through its serial; the other one
            // is the ACME machine created for 200002.
            Equipment machine = Assert.Single(service.RestGet<Equipment>("equipments.svc"), e => e.ID != 300);
            List<WorkOrder> workOrders = service.RestGet<WorkOrder>("workorders.svc");
            Assert.Equal(new[] { "200001", "200002" }, workOrders.Select(w => w.Number).OrderBy(n => n));
            Assert.All(workOrders, w => Assert.Equal(100, w.Customer.ID));
            Assert.Equal(300, workOrders.Single(w => w.Number == "200001").Equipment.ID);
            Assert.Equal(machine.ID, workOrders.Single(w => w.Number == "200002").Equipment.ID);
            Assert.Equal("AC9000X0001", machine.SerialNumber);
            // The new X9000 model is created under make ACME with product 14 even though no
            // template matches it.
            Assert.Contains(service.RestGet<Model>("models.svc"), m => m.ID == machine.Model.ID && m.Name == "X9000" && m.Make.Name == "ACME" && m.Product.ID == 14);

            Assert.True(File.Exists(Path.Combine(job.Store, "success", "WO200001.txt")));
            Assert.True(File.Exists(Path.Combine(job.Store, "failure", "WO200002.txt")));
            // The reply for the failed file is found by its subject, and it carries the original
            // attachment bytes back.
            string failed = Directory.GetDirectories(job.Folder(Sent, "SentItems"))
                .Single(d => (string)JobSetup.ReadMessage(d)["Subject"] == "WO200002.txt");
            Assert.Equal("RALRETRA File: WO200002.txt Work Order:200002 Had Errors while importing: Work Order 200002 was created but there is no template matching model # X9000",
                (string)JobSetup.ReadMessage(failed)["Body"]);
            Assert.Equal(Printout("200002", "RIVERSIDE GRAIN CO", "ACME", "X9000", "AC9000X0001"), File.ReadAllBytes(Path.Combine(failed, "WO200002.txt")));

            // The lunch message matches no filter, so it stays unread in the Inbox while both
            // imported ones leave.
            string inbox = Path.Combine(job.Folder(Mailbox, "Inbox"), other);
            Assert.False((bool)JobSetup.ReadMessage(inbox)["IsRead"]);
            Assert.Single(Directory.GetDirectories(job.Folder(Mailbox, "Inbox")));
        }

        /// <summary>
        /// In one pass: two messages whose attachments share a name each get their own file and
        /// reply; a new customer with an apostrophe and a new model are read as printed and created
        /// once; a serial that only part-matches a known machine makes a new machine; a zip at the
        /// end of its line and "Page" in a short remark line are read; and a known machine whose
        /// model is not cached and has no template gets its reason.
        /// </summary>
        [Fact]
        public async Task SameNamesApostropheNearSerialShortLinesAndUncachedModel()
        {
            using JobSetup job = new JobSetup("pelleno", true);
            DateTime now = DateTime.Now;
            // This serial is machine 300's serial without its last two characters. The address
            // line also loses USA and gains a second space before the zip, so the zip ends the
            // line.
            string first = Encoding.UTF8.GetString(Printout("300001", "O'NEIL FARMS", "ACME", "Z100", "1RW6120RHKD0045"))
                .Replace("CT Ames, IA 50010    USA", "CT Ames, IA  50010");
            // The replacement keeps the 20-character width of the original remark, so the remark
            // column stays aligned.
            string second = Encoding.UTF8.GetString(Printout("300002", "O'NEIL FARMS", "ACME", "Z100", "AC100Z0002"))
                .Replace("GATE CODE 4411      ", "SEE Page 4 OF MANUAL");
            // Both attachments are named WO.txt; the second is stored and answered as WO_1.txt,
            // which is what the assertions below expect.
            job.AddMessage(Mailbox, "RALRETRA WO300001", now, ("WO.txt", Encoding.UTF8.GetBytes(first)));
            job.AddMessage(Mailbox, "RALRETRA WO300002", now.AddMinutes(-1), ("WO.txt", Encoding.UTF8.GetBytes(second)));
            // This printout keeps machine 300's full serial but prints model X7000, which gives
            // the case of a known machine with an uncached model.
            job.AddMessage(Mailbox, "RALRETRA WO300003", now.AddMinutes(-2), ("WO3.txt", Printout("300003", "RIVERSIDE GRAIN CO", "DEERE", "X7000", "1RW6120RHKD004567")));
            RALRETRAImport.BuildDefaults();

            await JobSetup.Pass("RALRETRAWork");

            RESTService service = new RESTService();
            // Only one customer besides the known 100 exists, so O'NEIL FARMS was created once for
            // both of its printouts.
            Customer customer = Assert.Single(service.RestGet<Customer>("customers.svc"), c => c.ID != 100);
            Assert.Equal("O'NEIL FARMS", customer.Name.Trim());
            Assert.Equal("0000200777", customer.Number);
            Assert.Equal("50010", customer.ZipCode.Trim());
            List<WorkOrder> workOrders = service.RestGet<WorkOrder>("workorders.svc");
            Assert.Equal(new[] { "300001", "300002", "300003" }, workOrders.Select(w => w.Number).OrderBy(n => n));
            Equipment machine = workOrders.Single(w => w.Number == "300001").Equipment;
            Assert.Equal("1RW6120RHKD0045", machine.SerialNumber);
            // A serial that is only a prefix of machine 300's yields a new machine, not a match.
            Assert.NotEqual(300, machine.ID);
            Assert.Equal("CALL BEFORE ARRIVAL SEE Page 4 OF MANUAL", workOrders.Single(w => w.Number == "300002").SpecialInstructions);
            Model model = Assert.Single(service.RestGet<Model>("models.svc"), m => m.Name == "Z100");
            // Both Z100 printouts end up on the single Z100 model.
            Assert.Equal(model.ID, workOrders.Single(w => w.Number == "300002").Equipment.Model.ID);

            // Replies are keyed by subject, which is the stored file name, so WO.txt and WO_1.txt
            // tell the same-named attachments apart; ToDictionary throws if two replies share a
            // subject.
            Dictionary<string, string> replies = Directory.GetDirectories(job.Folder(Sent, "SentItems"))
                .Select(JobSetup.ReadMessage).ToDictionary(m => (string)m["Subject"], m => (string)m["Body"]);
            string noTemplate = "Had Errors while importing: Work Order {0} was created but there is no template matching model # {1}";
            Assert.Equal("RALRETRA File: WO.txt Work Order:300001 " + string.Format(noTemplate, "300001", "Z100"), replies["WO.txt"]);
            Assert.Equal("RALRETRA File: WO_1.txt Work Order:300002 " + string.Format(noTemplate, "300002", "Z100"), replies["WO_1.txt"]);
            Assert.Equal("RALRETRA File: WO3.txt Work Order:300003 " + string.Format(noTemplate, "300003", "X7000"), replies["WO3.txt"]);
            // The failure copies hold the altered text exactly, with the zip and remark changes
            // kept.
            Assert.Equal(first, File.ReadAllText(Path.Combine(job.Store, "failure", "WO.txt")));
            Assert.Equal(second, File.ReadAllText(Path.Combine(job.Store, "failure", "WO_1.txt")));
        }
    }
}

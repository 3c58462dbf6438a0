using System.Data;
using Xunit;

namespace importer.Tests
{
    public class RallebexTests
    {
        private const string Mailbox = "pda@example.com";
        private static readonly string Example = Path.Combine(JobSetup.Root, "src", "store", "PDAFILE.XLS");

        /// <summary>
        /// The example file has rows of segments 01, 02 and 03, one row with a blank tech and one
        /// work order on two rows: only 02 and 03 with a tech are listed, each once.
        /// </summary>
        [Fact]
        public void ReadsTheDistinctWorkOrdersOfSegments02And03WithATech()
        {
            using JobSetup job = new JobSetup("rallebex", false);
            File.Copy(Example, Path.Combine(job.Store, "PDAFILE.XLS"));

            DataTable dt = PDAImport.ReadFile();
            List<string> orders = PDAImport.DistinctWorkOrders(dt);

            Assert.Equal(new[] { "5102341", "5102342", "5102344" }, orders);
        }

        /// <summary>
        /// Every attachment of a matching message is saved before the message is moved once.
        /// </summary>
        [Fact]
        public async Task PassSavesTheAttachmentsAndMovesTheMessage()
        {
            using JobSetup job = new JobSetup("rallebex", false);
            string id = job.AddMessage(Mailbox, "PDAFILE for today", DateTime.Now, ("NOTES.TXT", new byte[] { 4, 5 }), ("PDAFILE.XLS", File.ReadAllBytes(Example)));
            string other = job.AddMessage(Mailbox, "Parts price list", DateTime.Now, ("prices.xls", new byte[] { 1, 2, 3 }));

            await JobSetup.Pass("PDAWork");

            Assert.Equal(File.ReadAllBytes(Example), File.ReadAllBytes(Path.Combine(job.Store, "PDAFILE.XLS")));
            Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(Path.Combine(job.Store, "NOTES.TXT")));
            Assert.False(File.Exists(Path.Combine(job.Store, "prices.xls")));
            Assert.True((bool)JobSetup.ReadMessage(Path.Combine(job.Folder(Mailbox, "DeletedItems"), id))["IsRead"]);
            Assert.False((bool)JobSetup.ReadMessage(Path.Combine(job.Folder(Mailbox, "Inbox"), other))["IsRead"]);
        }
    }
}

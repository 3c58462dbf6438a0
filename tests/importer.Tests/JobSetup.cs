/*
 * Builds what a job test needs before it runs Program's mail pass: a fresh home folder with the
 * job's store and mail root, and job settings rewritten to point at them. It can also start a
 * service process, and it sets the static state that Program and Global read. Tests add Inbox
 * messages with AddMessage, run Pass, read results through Folder and ReadMessage, and dispose to
 * stop the service and delete the folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using importer;

// The jobs keep their state in statics, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace importer.Tests
{
    /// <summary>
    /// Lays out /home/&lt;user&gt;/&lt;job&gt;/store and its mail folder, starts the service
    /// replacement on a free loopback port, and sets the job up as Program.Main does.
    /// </summary>
    internal sealed class JobSetup : IDisposable
    {
        public static readonly string Root = FindRoot();
        /// <summary>
        /// BaseDirectory ends in bin/&lt;configuration&gt;/&lt;framework&gt;/, so the parent's name
        /// is the configuration, for example Debug; ProjectOutput uses it to find the other
        /// projects' builds.
        /// </summary>
        public static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

        private readonly string _home;
        private Process _service;

        public JobSetup(string job, bool withService)
        {
            // A random user name keeps each test's home folder apart, which lets Dispose delete it
            // whole.
            string user = "importer-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            _home = Path.Combine("/home", user);
            Store = Path.Combine(_home, job, "store");
            Mail = Path.Combine(_home, job, "mail");
            Directory.CreateDirectory(Path.Combine(Store, "success"));
            Directory.CreateDirectory(Path.Combine(Store, "failure"));
            File.Copy(Path.Combine(Root, "src", "store", "IntervalData.xml"), Path.Combine(Store, "IntervalData.xml"));

            JsonNode settings = JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "src", "store", job + ".json")));
            settings["MailProperties"]["Url"] = new Uri(Mail + "/").AbsoluteUri;
            if (withService)
            {
                // LocalService is replaced only when a service is started; otherwise the copied
                // value stays.
                settings["Garvaria"]["LocalService"] = StartService();
            }
            File.WriteAllText(Path.Combine(Store, job + ".json"), settings.ToJsonString());

            string[] args = { job, user };
            Program.Args = args;
            // Global is constructed only for its effect on static state; the StorageDir read next
            // comes from it.
            new Global(args);
            Log = Path.Combine(Global.StorageDir, job == "pelleno" ? "ralretra.log" : "rallebex.log");
            // Program.Main is not run, so its non-public static log field is set here by
            // reflection, with the log name chosen by job.
            typeof(Program).GetField("_jdislog", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Log);
            RALRETRALog.Begin(Log);
        }

        public string Store { get; }
        public string Mail { get; }
        public string Log { get; }

        public string Folder(string mailbox, string folder) => Path.Combine(Mail, mailbox, folder);

        /// <summary>
        /// An unread Inbox message with its attachment files (name, content).
        /// </summary>
        public string AddMessage(string mailbox, string subject, DateTime received, params (string Name, byte[] Content)[] attachments)
        {
            string folder = Path.Combine(Folder(mailbox, "Inbox"), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            JsonObject message = new JsonObject
            {
                ["Subject"] = subject,
                ["Sender"] = new JsonObject { ["Name"] = "Dana Dispatch", ["Address"] = "dispatch@example.com" },
                ["DateTimeReceived"] = received,
                ["IsRead"] = false,
            };
            File.WriteAllText(Path.Combine(folder, "message.json"), message.ToJsonString());
            foreach (var attachment in attachments)
            {
                File.WriteAllBytes(Path.Combine(folder, attachment.Name), attachment.Content);
            }
            // The returned id is the message folder's name, which the stub's Move keeps, so tests
            // can find the message again under DeletedItems.
            return Path.GetFileName(folder);
        }

        public static JsonNode ReadMessage(string folder) => JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "message.json")));

        /// <summary>
        /// One pass of Program's own mail method (RALRETRAWork or PDAWork).
        /// </summary>
        public static Task Pass(string method)
        {
            // Reflection reaches the non-public static method, which takes no arguments; the
            // caller awaits the returned Task.
            return (Task)typeof(Program).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        public static string ProjectOutput(string project, string assembly)
        {
            return Path.Combine(Root, project, "bin", Configuration, "net10.0", assembly);
        }

        private string StartService()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding to port 0 lets the system pick a free port; the listener is stopped so the
            // service process can bind that port.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = $"http://127.0.0.1:{port}";
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { UseShellExecute = false };
            start.ArgumentList.Add(ProjectOutput("stubs/Garvaria", "Garvaria.dll"));
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(url);
            start.Environment["Logging__LogLevel__Default"] = "Warning";
            _service = Process.Start(start);
            using HttpClient client = new HttpClient();
            // Polls up to 100 times, 200 ms apart (about 20 seconds), until products.svc answers;
            // a failed request surfaces from Wait as an AggregateException.
            for (int attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    client.GetStringAsync(url + "/products.svc/").Wait();
                    return url;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(200);
                }
            }
            throw new TimeoutException("The service replacement did not start at " + url);
        }

        public void Dispose()
        {
            if (_service != null)
            {
                _service.Kill();
                _service.WaitForExit();
            }
            Directory.Delete(_home, true);
        }

        private static string FindRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test build folder to the first folder that holds
            // src/importer.csproj.
            while (!File.Exists(Path.Combine(dir.FullName, "src", "importer.csproj")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}

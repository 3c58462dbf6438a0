using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using importer.ImportObjects;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;

namespace importer
{
    partial class Program
    {

        /// <summary>
        /// Rebuilt at the start of every pass and shared by the download, the import call and the
        /// reply loop. It holds one entry per saved file attachment, not one per email.
        /// </summary>
        private static List<ToDo> _todos;
        /// <summary>
        /// Full path of the log for the chosen mode, set in Main before any pass. RALRETRAWork
        /// writes to it, so it depends on Main having set this first.
        /// </summary>
        private static string _jdislog;
        private static string[] _args;
        /// <summary>
        /// Exposes the same array Main stores. The mode checks in Main read _args[0] directly,
        /// once, when Main starts.
        /// </summary>
        public static string[] Args
        {
            get { return _args; }
            set { _args = value; }
        }

        /// <summary>
        /// Splits a number into its tens and units digits, padding a single digit with a leading
        /// zero: 7 becomes "07" and then [0, 7], and 45 becomes [4, 5]. Main passes the current
        /// minute, 0 to 59, so the result always has two elements. A value of 100 or more keeps
        /// only its first two digits, so 100 gives [1, 0].
        /// </summary>
        private static int[] TimeParts(int t)
        {
            var time = t.ToString();
            if (time.Length == 1)
            {
                time = "0" + time;
            }
            var time_first = time.Substring(0, 1);
            var time_second = time.Substring(1, 1);
            var time_split = new int[]
              {Convert.ToInt32(time_first), Convert.ToInt32(time_second)};

            return time_split;
        }

        /// <summary>
        /// Needs at least one argument, because _args[0] is read with no length check and an empty
        /// array throws. Global is constructed before either branch reads Global.StorageDir. An
        /// argument that matches neither mode lets Main return at once. A matching mode loops
        /// forever, so the second check is never reached once the first mode starts.
        /// </summary>
        static async Task Main(string[] args)
        {
            // Latch that lets a pass start only once per scheduled minute. It is set when a pass
            // starts and cleared on the first check that falls outside a scheduled minute.
            var hasRun = false;
            _args = args;
            new Global(args);

            // In this mode the log is ralretra.log under StorageDir, and the import defaults are
            // built once, before polling begins.
            if (_args[0] == "pelleno")
            {
                _jdislog = System.IO.Path.Combine(Global.StorageDir, "ralretra.log");
                RALRETRALog.Begin(_jdislog);
                RALRETRAImport.BuildDefaults();
                while (true)
                {
                    //Check to see im the right time
                    var time_split = TimeParts(DateTime.Now.Minute);
                    // These digit pairs select minutes 00, 15, 30, 45 and 50 of every hour.
                    // Nothing waits between checks, so the clock is read again as soon as each
                    // check ends.
                    if ((time_split[0] == 0 && time_split[1] == 0) || (time_split[0] == 1 && time_split[1] == 5)
                    || (time_split[0] == 3 && time_split[1] == 0) || (time_split[0] == 4 && time_split[1] == 5)
                    || (time_split[0] == 5 && time_split[1] == 0))
                    {
                        if (!hasRun)
                        {
                            RALRETRALog.WriteToLog(_jdislog, $"Beginning Import Procces @ {DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}");
                            hasRun = true;
                            // The await holds the loop until the pass ends. If a pass runs past
                            // its minute, the next check sees another minute and clears hasRun.
                            await RALRETRAWork();
                        }
                    }
                    else
                    {
                        hasRun = false;
                    }
                }
            }

            // Before polling, this mode reads the PDA spreadsheet once and logs one line per
            // distinct work order in it. This happens only at startup, not on each pass.
            if (_args[0] == "rallebex")
            {
                _jdislog = System.IO.Path.Combine(Global.StorageDir, "rallebex.log");
                RALRETRALog.Begin(_jdislog);
                DataTable dt = PDAImport.ReadFile();
                List<string> orders = PDAImport.DistinctWorkOrders(dt);
                foreach (string order in orders)
                {
                    RALRETRALog.WriteToLog(_jdislog, $"Work Order: {order} Found in PDAFILE.XLS on {DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}");
                }
                PDAImport.BuildDefaults();
                while (true)
                {
                    //Check to see im the right time
                    int[] time_split = TimeParts(DateTime.Now.Minute);
                    // Here the scheduled minutes are 00, 15, 30, 42 and 45. Minutes 43 and 44 fall
                    // outside the set, so hasRun resets between 42 and 45 and both minutes get a
                    // pass.
                    if ((time_split[0] == 0 && time_split[1] == 0) || (time_split[0] == 1 && time_split[1] == 5)
                        || (time_split[0] == 3 && time_split[1] == 0) || (time_split[0] == 4 && time_split[1] == 5)
                        || (time_split[0] == 4 && time_split[1] == 2))
                    {
                        if (!hasRun)
                        {
                            RALRETRALog.WriteToLog(_jdislog, $"Beginning Import Procces @ {DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}");
                            hasRun = true;
                            // PDAWork only downloads attachments. It calls no import, sends no
                            // replies and writes nothing to _jdislog.
                            await PDAWork();
                        }
                    }
                    else
                    {
                        hasRun = false;
                    }
                }
            }

            


        }


        static async Task PDAWork()
        {
            _todos = new List<ToDo>();
            var confidentialClientApplication = ConfidentialClientApplicationBuilder
              .Create(Global.Settings.MailProperties.AppID)
              .WithClientSecret(Global.Settings.MailProperties.SecretV)
              .WithTenantId(Global.Settings.MailProperties.TenantID)
              .Build();

            var scopes = new string[] {Global.Settings.MailProperties.Scope};

            // Client-credentials token for the app. It is acquired fresh on every run; when that
            // fails, this pass ends and the next scheduled minute tries again.
            AuthenticationResult authenticationResult;
            try
            {
                authenticationResult = await confidentialClientApplication.AcquireTokenForClient(scopes)
                  .ExecuteAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return;
            }

            // The service acts as the configured Username through impersonation, while the folder
            // searched below is the Inbox of the separately configured Mailbox.
            var service = new ExchangeService
            {
                Url = new Uri(Global.Settings.MailProperties.Url),
                Credentials = new OAuthCredentials(authenticationResult.AccessToken),
                ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, Global.Settings.MailProperties.Username)
                    
            };

            var mailbox = new Mailbox(Global.Settings.MailProperties.Mailbox);
            var folder = new FolderId(WellKnownFolderName.Inbox, mailbox);
            var filterArray = new List<SearchFilter>();
            // Filter is a semicolon-separated list, and each part becomes a subject-contains test.
            // The tests are ORed, so "PDA;Order" matches a subject that contains either word.
            foreach (string filter in Global.Settings.MailProperties.Filter.Split(';'))
            {
                filterArray.Add(new SearchFilter.ContainsSubstring(ItemSchema.Subject, filter));
            }

            var searchFilter = new SearchFilter.SearchFilterCollection(LogicalOperator.Or, filterArray.ToArray());

            // Each pass fetches only the 100 newest matching items, newest first. Older matches
            // are reached in later passes, once the newer ones have been moved out of the inbox.
            var view = new ItemView(100);
            view.PropertySet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, ItemSchema.DateTimeReceived);
            view.OrderBy.Add(ItemSchema.DateTimeReceived, SortDirection.Descending);
            view.Traversal = ItemTraversal.Shallow;

            try
            {
                var results = service.FindItems(folder, searchFilter, view);
                var emails = new List<EmailMessage>();
                foreach (EmailMessage message in results.Items)
                {
                    // The view fetched only the ID, subject and received time, so each message is
                    // loaded in full here, one server call per message, before IsRead is checked.
                    message.Load();
                    if (!message.IsRead)
                    {
                        emails.Add(message);
                    }
                }

                foreach (EmailMessage email in emails)
                {
                    if (email.HasAttachments)
                    {
                        foreach (var attachment in email.Attachments)
                        {
                            // Every attachment is loaded before the type test, including item
                            // attachments that the test then skips.
                            attachment.Load();
                            if (attachment is FileAttachment)
                            {
                                ToDo tdo = new ToDo();
                                tdo.Sender = email.Sender.Address;
                                tdo.SenderName = email.Sender.Name;
                                // GetFileName drops any path part of the attachment name, so the
                                // file lands directly in StorageDir. A second attachment with the
                                // same name in this pass overwrites the first file, while both
                                // entries stay in _todos.
                                var attachmentFileName = System.IO.Path.GetFileName(attachment.Name);
                                tdo.FileName = attachmentFileName;
                                _todos.Add(tdo);
                                FileAttachment fileAttachment = attachment as FileAttachment;
                                System.IO.File.WriteAllBytes(System.IO.Path.Combine(Global.StorageDir, attachmentFileName), fileAttachment.Content);
                                // IsRead is changed only on the local object here. It reaches the
                                // server through the Update below.
                                email.IsRead = true;
                            }
                        }
                        // The mail is updated and moved once, after all its attachments are saved,
                        // and only when it had a file attachment, so unread mail with no file
                        // attachment stays in the inbox.
                        if (email.IsRead)
                        {
                            email.Update(ConflictResolutionMode.AlwaysOverwrite);
                            email.Move(WellKnownFolderName.DeletedItems);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The catch covers the search and every download, so one failing message ends the
                // pass for all the messages after it.
                Console.WriteLine(ex.Message);
            }
        }


        /// <summary>
        /// Does the same download as PDAWork, then runs the import on the collected entries, sends
        /// one reply per entry, and moves each saved file into a success or failure folder under
        /// StorageDir.
        /// </summary>
        static async Task RALRETRAWork()
        {
            _todos = new List<ToDo>();
            var confidentialClientApplication = ConfidentialClientApplicationBuilder
              .Create(Global.Settings.MailProperties.AppID)
              .WithClientSecret(Global.Settings.MailProperties.SecretV)
              .WithTenantId(Global.Settings.MailProperties.TenantID)
              .Build();

            var scopes = new string[] { Global.Settings.MailProperties.Scope };

            // When the token can't be had, this pass ends and the next scheduled minute tries again.
            AuthenticationResult authenticationResult;
            try
            {
                authenticationResult = await confidentialClientApplication.AcquireTokenForClient(scopes)
                  .ExecuteAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return;
            }

            var service = new ExchangeService
            {
                Url = new Uri(Global.Settings.MailProperties.Url),
                Credentials = new OAuthCredentials(authenticationResult.AccessToken),
                ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, Global.Settings.MailProperties.Username)

            };

            var mailbox = new Mailbox(Global.Settings.MailProperties.Mailbox);
            var folder = new FolderId(WellKnownFolderName.Inbox, mailbox);
            var filterArray = new List<SearchFilter>();
            foreach(string filter in Global.Settings.MailProperties.Filter.Split(';'))
            {
                filterArray.Add(new SearchFilter.ContainsSubstring(ItemSchema.Subject, filter));
            }

            var searchFilter = new SearchFilter.SearchFilterCollection(LogicalOperator.Or, filterArray.ToArray());

            var view = new ItemView(100);
            view.PropertySet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, ItemSchema.DateTimeReceived);
            view.OrderBy.Add(ItemSchema.DateTimeReceived, SortDirection.Descending);
            view.Traversal = ItemTraversal.Shallow;

            try
            {
                var results = service.FindItems(folder, searchFilter, view);
                var emails = new List<EmailMessage>();
                foreach (EmailMessage message in results.Items)
                {
                    message.Load();
                    if (!message.IsRead)
                    {
                        emails.Add(message);
                    }   
                }

                foreach(EmailMessage email in emails)
                {
                    if (email.HasAttachments)
                    {
                        foreach (var attachment in email.Attachments)
                        {
                            attachment.Load();
                            if (attachment is FileAttachment)
                            {
                                ToDo tdo = new ToDo();
                                tdo.Sender = email.Sender.Address;
                                tdo.SenderName = email.Sender.Name;
                                var attachmentFileName = System.IO.Path.GetFileName(attachment.Name);
                                // A name already saved in this pass gets its entry's index, so
                                // each entry keeps its own file until it is moved.
                                while (_todos.Exists(x => x.FileName == attachmentFileName))
                                {
                                    // For example, with two entries already saved and one named
                                    // "a.xml", a new "a.xml" becomes "a_2.xml". If that name is
                                    // also taken, the loop appends again and gives "a_2_2.xml".
                                    attachmentFileName = $"{System.IO.Path.GetFileNameWithoutExtension(attachmentFileName)}_{_todos.Count}{System.IO.Path.GetExtension(attachmentFileName)}";
                                }
                                tdo.FileName = attachmentFileName;
                                _todos.Add(tdo);
                                FileAttachment fileAttachment = attachment as FileAttachment;
                                System.IO.File.WriteAllBytes(System.IO.Path.Combine(Global.StorageDir, attachmentFileName), fileAttachment.Content); 
                                email.IsRead = true;
                            }
                        }  
                    }
                    // Unlike PDAWork, every unread matching email is updated and moved to Deleted
                    // Items here, whether or not it had a file attachment.
                    email.Update(ConflictResolutionMode.AlwaysOverwrite);
                    email.Move(WellKnownFolderName.DeletedItems);


                }

                //Do import

                RALRETRAImport.BeginImport(_todos);


                //Reply
                foreach(var done in _todos)
                {
                    // Runs once per saved attachment, so an email with three files gets three
                    // separate replies. Success, WorkOrderNumber and Validation are read from each
                    // entry after the import call above.
                    var replyemail = new EmailMessage(service);
                    // The placeholders are filename, work order and outcome, for example "RALRETRA
                    // File: a.xml Work Order:123 Was Imported Successfully".
                    string replyString = "RALRETRA File: {0} Work Order:{1} {2}";
                    if (done.Success)
                    {
                        // FileName holds no slash after GetFileName, so LastIndexOf returns -1 and
                        // the substring starts at 0, keeping the whole name.
                        replyString = string.Format(replyString,
                            done.FileName.Substring(done.FileName.LastIndexOf("/") + 1).Trim(),
                            done.WorkOrderNumber,
                            "Was Imported Successfully");
                    }
                    else
                    {
                        replyString = string.Format(replyString,
                            done.FileName.Substring(done.FileName.LastIndexOf("/") + 1).Trim(),
                            done.WorkOrderNumber,
                            $"Had Errors while importing: {done.Validation}");
                        // Only a failed entry sends its saved file back. The file is read from
                        // StorageDir before it is moved below.
                        replyemail.Attachments.AddFileAttachment(System.IO.Path.Combine(Global.StorageDir, done.FileName));
                    }

                    string fileNameOnly = done.FileName.Substring(done.FileName.LastIndexOf("/") + 1);
                    replyemail.Subject = fileNameOnly;
                    replyemail.ToRecipients.Add(new EmailAddress(done.Sender));
                    // Every reply also goes to a fixed CC recipient, besides the original sender.
                    replyemail.CcRecipients.Add(new EmailAddress("importcc@example.com"));
                    replyemail.Body = replyString;
                    // SendAndSaveCopy sends the reply and keeps a copy in the Sent Items of the
                    // mailbox the service is acting as.
                    replyemail.SendAndSaveCopy();

                    string filename = System.IO.Path.Combine(Global.StorageDir, done.FileName);


                    if (done.Success)
                    {
                        // The move overwrites any file of the same name in the success or failure
                        // subfolder of StorageDir, and that subfolder must already exist. A move
                        // exception is caught by the outer catch, which skips the remaining
                        // entries.
                        System.IO.File.Move(filename, System.IO.Path.Combine(Global.StorageDir, "success", done.FileName), true);
                        RALRETRALog.WriteToLog(_jdislog, $"Work Order: {done.WorkOrderNumber} Successfully Imported from {done.FileName} on {DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}");
                    }
                    else
                    {
                        System.IO.File.Move(filename, System.IO.Path.Combine(Global.StorageDir, "failure", done.FileName), true);
                        RALRETRALog.WriteToLog(_jdislog, $"Work Order: {done.WorkOrderNumber} Failed to Import from {done.FileName} on {DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}");
                    }
                    
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}

using ExcelDataReader;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml.XPath;
using importer.ImportObjects;

namespace importer
{
    internal partial class Program
    {
        private static async System.Threading.Tasks.Task MailService()
        {
            _todos = new List<ToDo>();
            IConfidentialClientApplication cca = ConfidentialClientApplicationBuilder.Create(Global.Settings.MailProperties.AppID)
            .WithClientSecret(Global.Settings.MailProperties.SecretV)
            .WithTenantId(Global.Settings.MailProperties.TenantID)
            .Build();
            // A single scope from settings; AcquireTokenForClient uses the client-credentials
            // flow, so no user signs in.
            string[] ewsScopes = new string[] { Global.Settings.MailProperties.Scope}; 
            // When the token can't be had, this pass ends and the next one tries again.
            AuthenticationResult authResult;
            try
            {
                authResult = await cca.AcquireTokenForClient(ewsScopes).ExecuteAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return;
            }
            ExchangeService ewsClient = new ExchangeService();
            ewsClient.Url = new Uri(Global.Settings.MailProperties.Url);
            ewsClient.Credentials = new OAuthCredentials(authResult.AccessToken);
            // Requests run as the impersonated Username, while the folder searched belongs to the
            // Mailbox setting, so that user needs access to that mailbox.
            ewsClient.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, Global.Settings.MailProperties.Username);
            Mailbox mb = new Mailbox(Global.Settings.MailProperties.Mailbox);
            FolderId fid = new FolderId(WellKnownFolderName.Inbox, mb);
            List<SearchFilter> searchFilterCollection = new List<SearchFilter>();
            // A filter of "a;b" gives two substring tests on the subject, joined by OR below.
            string[] filters = Global.Settings.MailProperties.Filter.Split(';');
            foreach(string s in filters)
                searchFilterCollection.Add(new SearchFilter.ContainsSubstring(ItemSchema.Subject, s));
            SearchFilter searchFilter = new SearchFilter.SearchFilterCollection(LogicalOperator.Or, searchFilterCollection.ToArray());
            // Only the 100 newest matching messages are fetched per pass, read or unread, because
            // the unread test comes after the search; older matches wait until newer ones leave
            // the Inbox.
            ItemView view = new ItemView(100);
            view.PropertySet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, ItemSchema.DateTimeReceived);
            view.OrderBy.Add(ItemSchema.DateTimeReceived, SortDirection.Descending);
            view.Traversal = ItemTraversal.Shallow;
            try
            {
                FindItemsResults<Item> findResults = ewsClient.FindItems(fid, searchFilter, view);
                List<EmailMessage> messages = new List<EmailMessage>();
                // Cast throws InvalidCastException on any item that is not an EmailMessage, which
                // ends the pass in the catch below.
                foreach(EmailMessage message in findResults.Items.Cast<EmailMessage>())
                {
                    // The search returned only IDs, subject and received time, so each message is
                    // loaded in full before IsRead, Sender and attachments are read.
                    message.Load();
                    if(!message.IsRead)
                        messages.Add(message);
                }
                foreach (EmailMessage msg in messages)
                {
                    if (msg.HasAttachments)
                    {
                        foreach (Attachment attachment in msg.Attachments)
                        {
                            attachment.Load();
                            if (attachment is FileAttachment)
                            {
                                // Only the last path segment of the attachment's name is kept, so
                                // each file is written directly in StorageDir; blank names and the
                                // dot entries are skipped.
                                string attachmentFileName = Path.GetFileName(attachment.Name ?? string.Empty);
                                if (string.IsNullOrWhiteSpace(attachmentFileName) || attachmentFileName == "." || attachmentFileName == "..")
                                    continue;
                                // A name already saved in this pass gets its entry's index, so
                                // each entry keeps its own file until it is moved.
                                while (_todos.Exists(x => x.FileName == attachmentFileName))
                                    attachmentFileName = $"{Path.GetFileNameWithoutExtension(attachmentFileName)}_{_todos.Count}{Path.GetExtension(attachmentFileName)}";
                                // Only sender and file name are known here; BeginImport fills in
                                // the rest.
                                ToDo todo = new ToDo();
                                todo.Sender = msg.Sender.Address;
                                todo.SenderName = msg.Sender.Name;
                                todo.FileName = attachmentFileName;
                                _todos.Add(todo);
                                FileAttachment fAttachment = attachment as FileAttachment;
                                string fileAttachmentPath = Path.Combine(Global.StorageDir, attachmentFileName);                                
                                // A file of the same name already in StorageDir is overwritten;
                                // the rename loop above checks only entries of this pass.
                                File.WriteAllBytes(fileAttachmentPath, fAttachment.Content);
                                // Set on the local copy only; the server sees it once Update runs
                                // after the attachment loop.
                                msg.IsRead = true;
                            }
                        }
                        // Marked and moved once, after all its attachments are saved. Messages
                        // without a usable file attachment are never marked or moved. They stay
                        // unread and are examined again on every pass.
                        if (msg.IsRead)
                        {
                            // AlwaysOverwrite makes the local IsRead win over any change made on
                            // the server since Load.
                            msg.Update(ConflictResolutionMode.AlwaysOverwrite);
                            msg.Move(WellKnownFolderName.DeletedItems);
                        }
                    }
                }
                RALRETRAImport.BeginImport(_todos);
                foreach(ToDo sendMsg in _todos)
                {
                    EmailMessage msgToSend = new EmailMessage(ewsClient);
                    // Three placeholders: file name, work order number and the outcome text.
                    string body = "RALRETRA File: {0} Work Order:{1} {2}";
                    if (sendMsg.Success)
                    {
                        // LastIndexOf returns -1 when the name has no slash, so the whole name is
                        // used.
                        body = string.Format(body, sendMsg.FileName.Substring(sendMsg.FileName.LastIndexOf("/") + 1).Trim(), sendMsg.WorkOrderNumber, "Was Imported Successfully");
                    }
                    else
                    {
                        body = string.Format(body, sendMsg.FileName.Substring(sendMsg.FileName.LastIndexOf("/") + 1).Trim(), sendMsg.WorkOrderNumber, $"Had Errors while importing: {sendMsg.Validation}");
                        // Only failed imports send the file back, attached from StorageDir before
                        // it is moved below.
                        msgToSend.Attachments.AddFileAttachment(Path.Combine(Global.StorageDir, sendMsg.FileName));
                    }

                    string fileNameOnly = sendMsg.FileName.Substring(sendMsg.FileName.LastIndexOf("/") + 1);
                    msgToSend.Subject = fileNameOnly;
                    msgToSend.ToRecipients.Add(new EmailAddress(sendMsg.Sender));
                    msgToSend.CcRecipients.Add(new EmailAddress("import.cc@mail.example"));
                    msgToSend.Body = body;
                    // Sends the reply to the sender and a fixed CC and keeps a copy in Sent Items.
                    msgToSend.SendAndSaveCopy();
                    string pathToFile = Path.Combine(Global.StorageDir, sendMsg.FileName);
                    if (sendMsg.Success)
                    {
                        // Overwrite is true, so a file of the same name already in that folder is
                        // replaced; a missing success or failure folder makes File.Move throw, and
                        // the catch below ends the pass with the remaining entries unanswered.
                        File.Move(pathToFile, Path.Combine(Global.StorageDir, "success", sendMsg.FileName), true);
                        RALRETRALog.WriteToLog(_jdislog, $"Work Order: {sendMsg.WorkOrderNumber} Successfully Imported from {sendMsg.FileName} on {DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}");
                    }
                    else
                    {
                        File.Move(pathToFile, Path.Combine(Global.StorageDir, "failure", sendMsg.FileName), true);
                        RALRETRALog.WriteToLog(_jdislog, $"Work Order: {sendMsg.WorkOrderNumber} Failed to Import from {sendMsg.FileName} on {DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}");
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure in search, import, reply or move lands here; messages already moved
                // stay moved and the remaining entries get no reply.
                Console.WriteLine(ex.Message);
            }
        }       
    }
}

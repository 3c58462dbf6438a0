// Stand-in for Exchange Online through its EWS client library (Microsoft.Exchange.WebServices),
// which no registry here serves. The service's Url is a file:// folder of mailboxes:
//   <root>/<mailbox address>/<Inbox|DeletedItems|SentItems>/<message id>/message.json
// with each message's attachment files beside its message.json. Only the members that
// src/Program.cs and src/Program.MailService.cs call.
using System.Collections.ObjectModel;
using System.Text.Json;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Models an Exchange mailbox store as folders on disk. FindItems turns a folder's message
    /// directories into EmailMessage objects that carry only a subject and a receipt time. Load
    /// fills in the rest from message.json and the attachment files beside it. Update and Move
    /// change that file or its folder, and SendAndSaveCopy writes a new message folder under
    /// SentItems.
    /// </summary>
    public enum WellKnownFolderName { Inbox, DeletedItems, SentItems }
    public enum ConnectingIdType { SmtpAddress }
    public enum LogicalOperator { And, Or }
    public enum SortDirection { Ascending, Descending }
    public enum ItemTraversal { Shallow }
    public enum BasePropertySet { IdOnly }
    public enum ConflictResolutionMode { AlwaysOverwrite }

    public class OAuthCredentials
    {
        public OAuthCredentials(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class ImpersonatedUserId
    {
        /// <summary>
        /// This stub ignores the id type, unlike the EWS ImpersonatedUserId, which keeps it
        /// alongside the id.
        /// </summary>
        public ImpersonatedUserId(ConnectingIdType idType, string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class Mailbox
    {
        public Mailbox(string address)
        {
            Address = address;
        }

        public string Address { get; }
    }

    public class FolderId
    {
        public FolderId(WellKnownFolderName folderName, Mailbox mailbox)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        public WellKnownFolderName FolderName { get; }
        public Mailbox Mailbox { get; }
    }

    public class EmailAddress
    {
        public EmailAddress()
        {
        }

        public EmailAddress(string address)
        {
            Address = address;
        }

        public string Name { get; set; }
        public string Address { get; set; }
    }

    public class EmailAddressCollection : Collection<EmailAddress>
    {
    }

    public class PropertyDefinition
    {
        internal PropertyDefinition(Func<Item, object> value)
        {
            Value = value;
        }

        internal Func<Item, object> Value { get; }
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Subject = new PropertyDefinition(item => item.Subject);
        public static readonly PropertyDefinition DateTimeReceived = new PropertyDefinition(item => item.DateTimeReceived);
    }

    public class PropertySet
    {
        /// <summary>
        /// This stub discards the property set, unlike the EWS library, which keeps the properties
        /// to load; FindItems here reads subject and receipt time whatever is asked.
        /// </summary>
        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinition[] additionalProperties)
        {
        }
    }

    public class OrderByCollection : Collection<(PropertyDefinition Property, SortDirection Direction)>
    {
        public void Add(PropertyDefinition property, SortDirection direction)
        {
            Add((property, direction));
        }
    }

    public class ItemView
    {
        public ItemView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }
        public PropertySet PropertySet { get; set; }
        public OrderByCollection OrderBy { get; } = new OrderByCollection();
        public ItemTraversal Traversal { get; set; }
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(Item item);

        /// <summary>
        /// True when the property's text holds the value, whatever the letter case.
        /// </summary>
        public class ContainsSubstring : SearchFilter
        {
            private readonly PropertyDefinition _property;
            private readonly string _value;

            public ContainsSubstring(PropertyDefinition property, string value)
            {
                _property = property;
                _value = value;
            }

            internal override bool Matches(Item item)
            {
                string text = Convert.ToString(_property.Value(item)) ?? string.Empty;
                return text.Contains(_value, StringComparison.OrdinalIgnoreCase);
            }
        }

        public class SearchFilterCollection : SearchFilter
        {
            private readonly LogicalOperator _logicalOperator;
            private readonly SearchFilter[] _filters;

            public SearchFilterCollection(LogicalOperator logicalOperator, params SearchFilter[] filters)
            {
                _logicalOperator = logicalOperator;
                _filters = filters;
            }

            internal override bool Matches(Item item)
            {
                return _logicalOperator == LogicalOperator.Or ? _filters.Any(f => f.Matches(item)) : _filters.All(f => f.Matches(item));
            }
        }
    }

    public class FindItemsResults<TItem>
    {
        public Collection<TItem> Items { get; } = new Collection<TItem>();
    }

    public class ExchangeService
    {
        public Uri Url { get; set; }
        public OAuthCredentials Credentials { get; set; }
        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        internal string FolderPath(string mailbox, WellKnownFolderName folderName)
        {
            return Path.Combine(Url.LocalPath, mailbox, folderName.ToString());
        }

        /// <summary>
        /// The folder's messages that pass the filter, in the view's order, at most a page of them.
        /// </summary>
        public FindItemsResults<Item> FindItems(FolderId parentFolderId, SearchFilter searchFilter, ItemView view)
        {
            string folder = FolderPath(parentFolderId.Mailbox.Address, parentFolderId.FolderName);
            IEnumerable<Item> items = Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(d => (Item)EmailMessage.Find(this, d)) : new List<Item>();
            items = items.Where(searchFilter.Matches);
            // OrderBy is stable, so ordering by the last key first leaves the first key leading.
            foreach (var order in view.OrderBy.Reverse())
            {
                items = order.Direction == SortDirection.Descending ? items.OrderByDescending(order.Property.Value) : items.OrderBy(order.Property.Value);
            }
            FindItemsResults<Item> results = new FindItemsResults<Item>();
            foreach (Item item in items.Take(view.PageSize))
            {
                results.Items.Add(item);
            }
            return results;
        }
    }

    public class Item
    {
        public string Subject { get; set; }
        public DateTime DateTimeReceived { get; internal set; }
    }

    public class Attachment
    {
        public string Name { get; internal set; }

        public virtual void Load()
        {
        }
    }

    public class FileAttachment : Attachment
    {
        internal EmailMessage Owner { get; set; }
        public byte[] Content { get; internal set; }

        /// <summary>
        /// Reads the file from the folder its message was loaded from.
        /// </summary>
        public override void Load()
        {
            Content = File.ReadAllBytes(Path.Combine(Owner.Folder, Name));
        }
    }

    public class AttachmentCollection : Collection<Attachment>
    {
        public FileAttachment AddFileAttachment(string fileName)
        {
            FileAttachment attachment = new FileAttachment { Name = Path.GetFileName(fileName), Content = File.ReadAllBytes(fileName) };
            Add(attachment);
            return attachment;
        }
    }

    public class EmailMessage : Item
    {
        private const string MessageFileName = "message.json";
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true, DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull };
        private readonly ExchangeService _service;

        public EmailMessage(ExchangeService service)
        {
            _service = service;
        }

        internal string Folder { get; private set; }
        public bool IsRead { get; set; }
        public EmailAddress Sender { get; private set; }
        /// <summary>
        /// Here this counts attachments already loaded, so it stays false until Load fills the
        /// list; Exchange reports it as a stored property of the item.
        /// </summary>
        public bool HasAttachments => Attachments.Count > 0;
        public AttachmentCollection Attachments { get; } = new AttachmentCollection();
        public EmailAddressCollection ToRecipients { get; } = new EmailAddressCollection();
        public EmailAddressCollection CcRecipients { get; } = new EmailAddressCollection();
        public string Body { get; set; }

        /// <summary>
        /// The message as FindItems gives it: only its subject and time of receipt are read.
        /// </summary>
        internal static EmailMessage Find(ExchangeService service, string folder)
        {
            MessageFile file = Read(folder);
            return new EmailMessage(service) { Folder = folder, Subject = file.Subject, DateTimeReceived = file.DateTimeReceived };
        }

        public void Load()
        {
            MessageFile file = Read(Folder);
            Subject = file.Subject;
            DateTimeReceived = file.DateTimeReceived;
            IsRead = file.IsRead;
            Sender = file.Sender;
            Attachments.Clear();
            foreach (string path in Directory.GetFiles(Folder).Where(p => Path.GetFileName(p) != MessageFileName).OrderBy(p => p))
            {
                Attachments.Add(new FileAttachment { Owner = this, Name = Path.GetFileName(path) });
            }
        }

        /// <summary>
        /// Writes IsRead back to the message's file.
        /// </summary>
        public void Update(ConflictResolutionMode conflictResolutionMode)
        {
            // This stub ignores the conflict mode and writes back only IsRead, whereas the EWS
            // Update saves every changed property of the item.
            MessageFile file = Read(Folder);
            file.IsRead = IsRead;
            Write(Folder, file);
        }

        /// <summary>
        /// Moves the message's folder into that folder of the same mailbox. As with the service's
        /// item ids, this object still names the old place afterwards, so a later Update, Move or
        /// attachment Load through it fails.
        /// </summary>
        public void Move(WellKnownFolderName destinationFolderName)
        {
            string mailbox = Directory.GetParent(Folder).Parent.FullName;
            string target = Path.Combine(mailbox, destinationFolderName.ToString(), Path.GetFileName(Folder));
            if (Path.GetFullPath(target) == Path.GetFullPath(Folder))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            Directory.Move(Folder, target);
        }

        /// <summary>
        /// Writes the message, its recipients and its attachments into SentItems of the
        /// impersonated user's mailbox.
        /// </summary>
        public void SendAndSaveCopy()
        {
            // In this stub nothing reaches the recipients' mailboxes, unlike Exchange, which
            // delivers the message as well as saving the copy.
            string mailbox = _service.ImpersonatedUserId.Id;
            Folder = Path.Combine(_service.FolderPath(mailbox, WellKnownFolderName.SentItems), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            DateTimeReceived = DateTime.Now;
            IsRead = true;
            Sender = new EmailAddress(mailbox);
            Write(Folder, new MessageFile
            {
                Subject = Subject,
                Sender = Sender,
                DateTimeReceived = DateTimeReceived,
                IsRead = IsRead,
                ToRecipients = ToRecipients.ToList(),
                CcRecipients = CcRecipients.ToList(),
                Body = Body,
            });
            foreach (FileAttachment attachment in Attachments.OfType<FileAttachment>())
            {
                File.WriteAllBytes(Path.Combine(Folder, attachment.Name), attachment.Content);
            }
        }

        private static MessageFile Read(string folder)
        {
            return JsonSerializer.Deserialize<MessageFile>(File.ReadAllText(Path.Combine(folder, MessageFileName)));
        }

        private static void Write(string folder, MessageFile file)
        {
            File.WriteAllText(Path.Combine(folder, MessageFileName), JsonSerializer.Serialize(file, JsonOptions));
        }

        /// <summary>
        /// The contents of message.json.
        /// </summary>
        internal class MessageFile
        {
            public string Subject { get; set; }
            public EmailAddress Sender { get; set; }
            public DateTime DateTimeReceived { get; set; }
            public bool IsRead { get; set; }
            public List<EmailAddress> ToRecipients { get; set; }
            public List<EmailAddress> CcRecipients { get; set; }
            public string Body { get; set; }
        }
    }
}

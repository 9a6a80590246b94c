// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the members OutSMS calls,
// with plain windows for the main window (Explorer), compose windows (Inspector) and the select-names dialog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Outlook;
using Microsoft.VisualStudio.Tools.Applications;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }
    public enum OlUserPropertyType { olInteger = 20 }
    public enum OlDefaultSelectNamesDisplayMode { olDefaultMembers = 5 }
    public enum OlDisplayType { olUser = 0, olDistList = 1, olPrivateDistList = 5 }
    public enum OlInspectorClose { olDiscard = 1 }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);

    public class Application
    {
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        public object CreateItem(OlItemType ItemType) => new MailItem { Application = this };

        public Explorer ActiveExplorer() => AddInHost.Explorer;

        // True when no handler cancelled the send.
        internal bool Send(MailItem item)
        {
            bool cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return !cancel;
        }
    }

    public class Explorer : Form
    {
        public NameSpace Session { get; } = new NameSpace();

        public Application Application { get; }

        public Explorer(Application application)
        {
            Application = application;
            Text = "Outlook";
            Width = 700;
            Controls.Add(new RibbonBar("Microsoft.Outlook.Explorer"));
        }
    }

    public class NameSpace
    {
        public SelectNamesDialog GetSelectNamesDialog() => new SelectNamesDialog();
    }

    public class MailItem
    {
        internal Application Application;

        public string Body { get; set; }

        public UserProperties UserProperties { get; } = new UserProperties();

        public Inspector GetInspector { get; internal set; }

        public void Display(object Modal)
        {
            var inspector = new Inspector(this);
            if (Modal is true)
                using (inspector)
                    inspector.ShowDialog();
            else
                inspector.Show();
        }

        public void Close(OlInspectorClose SaveMode) => GetInspector?.Close();
    }

    public class UserProperties
    {
        private readonly List<UserProperty> properties = new List<UserProperty>();

        public UserProperty Add(string Name, OlUserPropertyType Type)
        {
            var property = new UserProperty { Name = Name };
            properties.Add(property);
            return property;
        }

        public UserProperty Find(string Name) => properties.FirstOrDefault(p => p.Name == Name);
    }

    public class UserProperty
    {
        public string Name { get; internal set; }

        public object Value { get; set; }
    }

    // A compose window: the form regions whose factories take the item, the compose ribbon, the body and Send.
    public class Inspector : Form
    {
        internal readonly List<IFormRegion> FormRegions = new List<IFormRegion>();

        public object CurrentItem { get; }

        public Inspector(MailItem item)
        {
            CurrentItem = item;
            item.GetInspector = this;
            Text = "Message";
            Width = 700;
            Height = 450;
            var body = new TextBox { Name = "Body", Multiline = true, Dock = DockStyle.Fill, Text = item.Body };
            var send = new Button { Name = "Send", Text = "Send", Dock = DockStyle.Bottom };
            send.Click += (s, e) =>
            {
                item.Body = body.Text;
                if (item.Application.Send(item))
                    Close();
            };
            Controls.Add(body);
            Controls.Add(send);
            foreach (var factory in AddInHost.FormRegionFactories)
            {
                var region = factory.CreateFormRegion(this);
                if (region == null)
                    continue;
                FormRegions.Add(region);
                AddInHost.FormRegions.Add(region);
                var control = (Control)region;
                control.Dock = DockStyle.Top;
                Controls.Add(control);
            }
            Controls.Add(new RibbonBar("Microsoft.Outlook.Mail.Compose"));
            FormClosed += (s, e) => FormRegions.ForEach(r => AddInHost.FormRegions.Remove(r));
        }
    }

    public class SelectNamesDialog
    {
        public Recipients Recipients { get; } = new Recipients();

        // The stand-in has one display mode: every entry of its address book.
        public void SetDefaultDisplayMode(OlDefaultSelectNamesDisplayMode defaultMode)
        {
        }

        public bool Display()
        {
            using (var form = new Form { Text = "Select Names" })
            {
                var names = new CheckedListBox { Name = "Names", Dock = DockStyle.Fill, CheckOnClick = true };
                names.Items.AddRange(AddressEntry.ReadBook().ToArray());
                var ok = new Button { Name = "OK", Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(names);
                form.Controls.Add(ok);
                if (form.ShowDialog() != DialogResult.OK)
                    return false;
                Recipients.AddRange(names.CheckedItems.Cast<AddressEntry>().Select(e => new Recipient(e)));
                return true;
            }
        }
    }

    public class Recipients : List<Recipient>
    {
    }

    public class AddressEntries : List<AddressEntry>
    {
    }

    public class Recipient
    {
        public Recipient(AddressEntry entry)
        {
            AddressEntry = entry;
        }

        public AddressEntry AddressEntry { get; }

        public OlDisplayType DisplayType =>
            AddressEntry.Kind == "privatelist" ? OlDisplayType.olPrivateDistList
            : AddressEntry.Kind == "exchangelist" ? OlDisplayType.olDistList
            : OlDisplayType.olUser;

        // Every entry picked in the dialog is in the address book.
        public bool Resolve() => true;
    }

    public class AddressEntry
    {
        internal string Kind;
        internal ExchangeUser Phones;
        private readonly AddressEntries members = new AddressEntries();

        public string Name { get; private set; }

        public AddressEntries Members => Kind == "privatelist" ? members : null;

        public ContactItem GetContact() => Kind == "contact" ? Phones : null;

        public ExchangeUser GetExchangeUser() => Kind == "exchange" ? Phones : null;

        public ExchangeDistributionList GetExchangeDistributionList() =>
            Kind == "exchangelist" ? new ExchangeDistributionList(members) : null;

        public override string ToString() => Name;

        // The address book file beside the stand-in: kind|name|mobile|business|members; an empty number is none.
        internal static List<AddressEntry> ReadBook()
        {
            var file = Path.Combine(Path.GetDirectoryName(typeof(AddressEntry).Assembly.Location), "addressbook.txt");
            var rows = File.ReadAllLines(file).Where(l => l.Contains('|')).Select(l => l.Split('|')).ToList();
            var book = rows.Select(r => new AddressEntry
            {
                Kind = r[0],
                Name = r[1],
                Phones = new ExchangeUser { MobileTelephoneNumber = NullIfEmpty(r[2]), BusinessTelephoneNumber = NullIfEmpty(r[3]) }
            }).ToList();
            for (int i = 0; i < rows.Count; i++)
                book[i].members.AddRange(rows[i][4].Split(',').SelectMany(n => book.Where(e => e.Name == n)));
            return book;
        }

        private static string NullIfEmpty(string text) => text.Length == 0 ? null : text;
    }

    public class ContactItem
    {
        public string MobileTelephoneNumber { get; set; }

        public string BusinessTelephoneNumber { get; set; }
    }

    public class ExchangeUser : ContactItem
    {
    }

    public class ExchangeDistributionList
    {
        private readonly AddressEntries members;

        internal ExchangeDistributionList(AddressEntries members)
        {
            this.members = members;
        }

        public AddressEntries GetExchangeDistributionListMembers() => members;
    }
}

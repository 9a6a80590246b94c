// Stand-in for Outlook with the VSTO runtime: loads an add-in assembly, starts it, and draws its customUI
// ribbons in the stand-in's windows, calling the callbacks the XML names on the add-in's ribbon object.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Microsoft.VisualStudio.Tools.Applications
{
    public static class AddInHost
    {
        internal static Outlook.Explorer Explorer;
        internal static IRibbonExtensibility RibbonObject;
        internal static List<IFormRegionFactory> FormRegionFactories;
        internal static readonly List<IFormRegion> FormRegions = new List<IFormRegion>();

        [STAThread]
        public static void Main(string[] args)
        {
            System.Windows.Forms.Application.Run(Start(args[0]));
        }

        // Loads the add-in, raises its startup, takes its ribbon and form regions, and shows the main window.
        public static Outlook.Explorer Start(string addInPath)
        {
            // As with the VSTO runtime, the add-in's folder is where its own assemblies are found.
            var folder = Path.GetDirectoryName(Path.GetFullPath(addInPath));
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var file = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            var types = Assembly.LoadFrom(addInPath).GetTypes();
            var application = new Outlook.Application();
            var services = new ServiceContainer();
            services.AddService(typeof(Outlook.Application), application);
            var addIn = (OutlookAddInBase)Activator.CreateInstance(
                types.Single(t => t.IsSubclassOf(typeof(OutlookAddInBase))), new Factory(), services);
            FormRegionFactories = types.Where(t => typeof(IFormRegionFactory).IsAssignableFrom(t))
                .Select(t => (IFormRegionFactory)Activator.CreateInstance(t, true)).ToList();
            RibbonObject = addIn.Start();
            Explorer = new Outlook.Explorer(application);
            Explorer.Show();
            return Explorer;
        }
    }

    internal class RibbonBar : FlowLayoutPanel
    {
        private class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
        }

        // One for each kind of window; InvalidateControl re-reads the control in every open window of that kind.
        private class RibbonUI : IRibbonUI
        {
            internal readonly List<RibbonBar> Bars = new List<RibbonBar>();

            public void InvalidateControl(string ControlID) => Bars.ForEach(b => b.Read(ControlID));
        }

        private static readonly Dictionary<string, RibbonUI> ribbons = new Dictionary<string, RibbonUI>();
        private readonly Dictionary<string, Action> readers = new Dictionary<string, Action>();
        private readonly Dictionary<string, XElement> commands;

        public RibbonBar(string ribbonId)
        {
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoSize = true;
            Dock = DockStyle.Top;
            var customUI = XElement.Parse(AddInHost.RibbonObject.GetCustomUI(ribbonId));
            commands = Elements(customUI, "command").ToDictionary(c => (string)c.Attribute("idMso"));
            foreach (var tab in Elements(customUI, "tab"))
                Controls.Add(Box(tab, FlowDirection.LeftToRight, tab.Elements().Select(Group).ToArray()));
            if (!ribbons.TryGetValue(ribbonId, out var ribbon))
            {
                ribbons[ribbonId] = ribbon = new RibbonUI();
                Call(customUI, "onLoad", ribbon);
            }
            ribbon.Bars.Add(this);
            Disposed += (s, e) => ribbon.Bars.Remove(this);
            readers.Values.ToList().ForEach(read => read());
        }

        private void Read(string id)
        {
            if (readers.TryGetValue(id, out var read))
                read();
        }

        private static IEnumerable<XElement> Elements(XElement root, string name) =>
            root.Descendants().Where(e => e.Name.LocalName == name);

        private Control Group(XElement group)
        {
            var strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.None };
            foreach (var element in group.Elements())
                Add(strip.Items, element);
            return Box(group, FlowDirection.TopDown, strip);
        }

        // A tab or a group: its label over its contents.
        private Control Box(XElement element, FlowDirection direction, params Control[] contents)
        {
            var control = ControlOf(element);
            var box = new FlowLayoutPanel { Name = control.Id, FlowDirection = direction, WrapContents = false, AutoSize = true, BorderStyle = BorderStyle.FixedSingle };
            var label = new Label { AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            box.Controls.Add(label);
            box.Controls.AddRange(contents);
            readers[control.Id] = () =>
            {
                label.Text = LabelOf(element, control);
                box.Visible = VisibleOf(element, control);
            };
            return box;
        }

        private void Add(ToolStripItemCollection items, XElement element)
        {
            var control = ControlOf(element);
            ToolStripItem item;
            ToolStripControlHost edit = null;
            switch (element.Name.LocalName)
            {
                case "menu":
                    var menu = new ToolStripDropDownButton();
                    foreach (var child in element.Elements())
                        Add(menu.DropDownItems, child);
                    item = menu;
                    break;
                case "checkBox":
                    var check = new ToolStripMenuItem();
                    check.Click += (s, e) => Call(element, "onAction", control, !check.Checked);
                    item = check;
                    break;
                case "editBox":
                    item = new ToolStripLabel();
                    edit = new ToolStripControlHost(new TextBox { MinimumSize = new Size(40, 0) });
                    edit.Control.KeyDown += (s, e) =>
                    {
                        if (e.KeyCode == Keys.Enter)
                            Call(element, "onChange", control, edit.Control.Text);
                    };
                    break;
                default:
                    item = new ToolStripButton();
                    item.Click += (s, e) =>
                    {
                        if (element.Attribute("idMso") == null)
                            Call(element, "onAction", control);
                        else if (commands.TryGetValue(control.Id, out var command))
                            Call(command, "onAction", control, false);
                    };
                    break;
            }
            (edit ?? item).Name = control.Id;
            items.Add(item);
            if (edit != null)
                items.Add(edit);
            readers[control.Id] = () =>
            {
                item.Text = LabelOf(element, control);
                item.Available = VisibleOf(element, control);
                if (element.Attribute("getImage") != null)
                    item.Image = (Image)Call(element, "getImage", control);
                if (item is ToolStripMenuItem checkBox && element.Attribute("getPressed") != null)
                    checkBox.Checked = (bool)Call(element, "getPressed", control);
                if (edit != null)
                    edit.Control.Text = (string)Call(element, "getText", control);
            };
        }

        private static RibbonControl ControlOf(XElement element) =>
            new RibbonControl { Id = (string)element.Attribute("id") ?? (string)element.Attribute("idMso") };

        private static string LabelOf(XElement element, IRibbonControl control) =>
            (string)Call(element, "getLabel", control) ?? (string)element.Attribute("label") ?? control.Id;

        private static bool VisibleOf(XElement element, IRibbonControl control) =>
            element.Attribute("getVisible") == null || (bool)Call(element, "getVisible", control);

        // Calls the callback that the attribute names on the add-in's ribbon object; null where none is named.
        private static object Call(XElement element, string attribute, params object[] args)
        {
            var name = (string)element.Attribute(attribute);
            if (name == null)
                return null;
            try
            {
                return AddInHost.RibbonObject.GetType().GetMethod(name).Invoke(AddInHost.RibbonObject, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}

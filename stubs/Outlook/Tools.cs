// Stand-in for the Office ribbon interfaces (Microsoft.Office.Core) and the VSTO runtime types
// (Microsoft.Office.Tools[.Outlook|.Ribbon]) that OutSMS builds on: the members it calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualStudio.Tools.Applications;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }
}

namespace Microsoft.Office.Tools
{
    public class Factory
    {
        private readonly Ribbon.RibbonFactory ribbonFactory = new Ribbon.RibbonFactory();

        public Ribbon.RibbonFactory GetRibbonFactory() => ribbonFactory;
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    // Makes the designer ribbons; the stand-in draws only customUI XML ribbons, so there are none.
    public class RibbonFactory
    {
    }

    public class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory)
        {
        }

        // With no designer ribbons every window's collection is the same, empty one.
        protected T GetRibbonContextCollection<T>(object window) where T : RibbonCollectionBase => (T)this;
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public class Factory : Tools.Factory
    {
    }

    public interface IFormRegion
    {
    }

    // Asked by every compose window that opens: the form region to show in it, or null for none.
    public interface IFormRegionFactory
    {
        IFormRegion CreateFormRegion(Inspector inspector);
    }

    public class FormRegionCollectionBase : ReadOnlyCollection<IFormRegion>
    {
        public FormRegionCollectionBase(IList<IFormRegion> list) : base(list)
        {
        }
    }

    public abstract class OutlookAddInBase
    {
        public event EventHandler Startup;

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

        // The form regions of every open window, kept up to date.
        public IList<IFormRegion> GetFormRegions() => AddInHost.FormRegions;

        // The form regions of one window, as an instance of type.
        public object GetFormRegions(object window, Type type) =>
            Activator.CreateInstance(type, window is Inspector inspector ? inspector.FormRegions : new List<IFormRegion>());

        internal IRibbonExtensibility Start()
        {
            Startup?.Invoke(this, EventArgs.Empty);
            return CreateRibbonExtensibilityObject();
        }
    }
}

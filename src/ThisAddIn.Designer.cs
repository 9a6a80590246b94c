using System;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using System.Diagnostics;
using Microsoft.VisualStudio.Tools.Applications;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;

namespace OutSMS
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed partial class Globals
    {
        private Globals()
        {

        }

        [DebuggerNonUserCode]
        internal static ThisAddIn ThisAddIn
        {
            get
            {
                return global::OutSMS.Globals._ThisAddIn;
            }
            set
            {
                if ((global::OutSMS.Globals._ThisAddIn == null))
                    global::OutSMS.Globals._ThisAddIn = value;
                else
                    throw new NotSupportedException();
            }
        }

        [DebuggerNonUserCode]
        internal static Microsoft.Office.Tools.Outlook.Factory Factory
        {
            get
            {
                return global::OutSMS.Globals._factory;
            }
            set
            {
                if ((global::OutSMS.Globals._factory == null))
                    global::OutSMS.Globals._factory = value;
                else
                    throw new NotSupportedException();
            }
        }

        private static ThisRibbonCollection _ThisRibbonCollection;

        [DebuggerNonUserCode]
        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if ((global::OutSMS.Globals._ThisRibbonCollection == null))
                    global::OutSMS.Globals._ThisRibbonCollection = new ThisRibbonCollection(((Microsoft.Office.Tools.Factory)(global::OutSMS.Globals._factory)).GetRibbonFactory());
                return global::OutSMS.Globals._ThisRibbonCollection;
            }
        }

        private static ThisFormRegionCollection _ThisFormRegionCollection;

        [DebuggerNonUserCode]
        internal static ThisFormRegionCollection FormRegions
        {
            get
            {
                if ((global::OutSMS.Globals._ThisFormRegionCollection == null))
                    global::OutSMS.Globals._ThisFormRegionCollection = new ThisFormRegionCollection(ThisAddIn.GetFormRegions());

                return global::OutSMS.Globals._ThisFormRegionCollection;
            }
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {

        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory) : base(factory)
        {
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector]
        {
            get
            {
                return this.GetRibbonContextCollection<ThisRibbonCollection>(inspector);
            }
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer]
        {
            get
            {
                return this.GetRibbonContextCollection<ThisRibbonCollection>(explorer);
            }
        }
    }


}

namespace OutSMS
{
    [DebuggerNonUserCode]
    internal sealed class ThisFormRegionCollection : FormRegionCollectionBase
    {
        public ThisFormRegionCollection(IList<IFormRegion> list) : base(list)
        { }

        internal WindowFormRegionCollection this[Outlook.Explorer explorer]
        {
            get
            {
                var col = Globals.ThisAddIn.GetFormRegions(explorer, typeof(WindowFormRegionCollection));
                return (WindowFormRegionCollection)col;
            }
        }

        internal WindowFormRegionCollection this[Outlook.Inspector inspector]
        {
            get
            {
                var col = Globals.ThisAddIn.GetFormRegions(inspector, typeof(WindowFormRegionCollection));
                return (WindowFormRegionCollection)col;
            }
        }
    }
}

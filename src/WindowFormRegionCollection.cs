/*
 * Holds the form regions of one Outlook window and exposes the SmsFR region by scanning its items,
 * returning null when the window has none.
 */
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using System.Diagnostics;

namespace OutSMS
{
    [DebuggerNonUserCode]
    internal sealed class WindowFormRegionCollection : FormRegionCollectionBase
    {
        public WindowFormRegionCollection(IList<IFormRegion> list) : base(list)
        { }

        internal SmsFR SmsFR
        {
            get
            {
                foreach (var item in this)
                {
                    // Exact type comparison, so a subclass of SmsFR would not match.
                    if (item.GetType() == typeof(SmsFR))
                        return (SmsFR)item;
                }
                return null;
            }
        }
    }
}

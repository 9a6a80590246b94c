using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualStudio.Tools.Applications;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OutSMS.Tests
{
    // OutSMS started once in the stand-in Outlook, as the README's start command does, with nothing stored yet
    internal static class Outlook
    {
        internal static readonly Explorer Explorer;

        static Outlook()
        {
            System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\GarnoNix", false);
            Explorer = AddInHost.Start(typeof(Settings).Assembly.Location);
        }

        internal static ToolStripItem Item(Control window, string id) =>
            All(window).OfType<ToolStrip>().SelectMany(s => Items(s.Items)).First(i => i.Name == id);

        private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items) =>
            items.Cast<ToolStripItem>().SelectMany(i => i is ToolStripDropDownItem menu ? Items(menu.DropDownItems).Prepend(i) : new[] { i });

        internal static T Find<T>(Control window, string name) where T : Control => (T)window.Controls.Find(name, true).Single();

        private static IEnumerable<Control> All(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c));

        // Runs action while a timer acts on the windows it opens: each step waits until its window is on top
        // and ready, then acts on it. Gives up after 20 seconds or a failed step, closing what is open.
        internal static void Run(Action action, params (Func<Form, bool> ready, Action<Form> act)[] steps)
        {
            int next = 0;
            Exception failure = null;
            var clock = Stopwatch.StartNew();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    var form = System.Windows.Forms.Application.OpenForms.Cast<Form>().Last();
                    if ((failure != null || clock.Elapsed.TotalSeconds > 20) && form != Explorer)
                        form.Close();
                    else if (next < steps.Length && steps[next].ready(form))
                    {
                        var act = steps[next++].act;
                        form.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                act(form);
                            }
                            catch (Exception x)
                            {
                                failure = failure ?? x;
                            }
                        }));
                    }
                };
                timer.Start();
                action();
            }
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
            Assert.Equal(steps.Length, next);
        }

        internal static (Func<Form, bool>, Action<Form>) On<T>(Action<T> act, Func<T, bool> ready = null) where T : Form =>
            (f => f is T form && (ready == null || ready(form)), f => act((T)f));

        internal static (Func<Form, bool>, Action<Form>) OnTitle(string title, Action<Form> act) => (f => f.Text == title, act);

        // Types text into a ribbon edit box and presses Enter, as the user does
        internal static void Enter(Control window, string id, string text)
        {
            var box = ((ToolStripControlHost)Item(window, id)).Control;
            box.Text = text;
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
        }

        // Opens an SMS window with New SMS, as the user does; act works in it and closes it.
        internal static void NewSms(Action<Inspector> act, params (Func<Form, bool>, Action<Form>)[] steps) =>
            Run(() => Item(Explorer, "btnNewSMS").PerformClick(), steps.Prepend(On(act)).ToArray());
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CyroFen.Tests
{
    /// <summary>
    /// Runs a test on a UI thread of its own, with the program's form, and answers the dialogs the
    /// form opens as a user would: a message box by its button, a file dialog by typing the file
    /// name and pressing Open or Save. Each message box's text is kept in Messages.
    /// </summary>
    class Ui
    {
        readonly Queue<string> replies = new Queue<string>();
        readonly HashSet<Form> answered = new HashSet<Form>();
        readonly Dictionary<Form, DateTime> shown = new Dictionary<Form, DateTime>();
        public readonly List<string> Messages = new List<string>();

        public static void Run(Action<Ui> test)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                Ui ui = new Ui();
                System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer { Interval = 50 };
                watcher.Tick += (s, e) => ui.AnswerOpenDialogs();
                watcher.Start();
                try { test(ui); }
                catch (Exception e) { error = e; }
                finally
                {
                    watcher.Dispose();
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        form.Close();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;    // a hung window fails its test and does not keep the runner alive
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(3)))
                throw new TimeoutException("the UI thread did not finish");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Queues the answers to the next dialogs: a button's text, or a file's path.</summary>
        public void Answer(params string[] answers)
        {
            foreach (string answer in answers)
                replies.Enqueue(answer);
        }

        void AnswerOpenDialogs()
        {
            answered.RemoveWhere(dialog => !dialog.Visible);    // a file dialog's form is shown again
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!dialog.Modal || !dialog.Visible || answered.Contains(dialog))
                    continue;
                // Mono's file dialog deadlocks when closed while it still makes its thumbnails:
                // take the second a user takes before answering it (a message box takes less).
                if (!shown.ContainsKey(dialog))
                    shown[dialog] = DateTime.Now;
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (DateTime.Now - shown[dialog] < TimeSpan.FromMilliseconds(text != null ? 200 : 1000))
                    continue;
                shown.Remove(dialog);
                answered.Add(dialog);
                string reply = replies.Count > 0 ? replies.Dequeue() : null;
                List<Control> controls = All(dialog).ToList();
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(dialog));
                    Button button = controls.OfType<Button>().FirstOrDefault(b => reply == null || b.Text == reply);
                    button.PerformClick();
                }
                else
                {
                    ComboBox fileName = controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    Button ok = controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save");
                    if (reply == null)
                        controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
                    else
                    {
                        fileName.Text = reply;
                        ok.PerformClick();
                    }
                }
            }
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        /// <summary>Shows the program's main window as Main does, and lets its Load run.</summary>
        public frmPCInterface Open()
        {
            frmPCInterface form = new frmPCInterface();
            form.Show();
            Pump(200);
            return form;
        }

        /// <summary>The connection status as the window shows it: the status icon's tooltip.</summary>
        public static string Status(frmPCInterface form)
        {
            return Field<ToolTip>(form, "toolTip1").GetToolTip(Find<Label>(form, "lblConnectionStatus"));
        }

        /// <summary>Opens the window and waits until it has found and connected to the monitor.</summary>
        public frmPCInterface OpenConnected()
        {
            frmPCInterface form = Open();
            Xunit.Assert.True(WaitFor(() => Status(form) == "USB device is connected", 10000));
            return form;
        }

        public void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public bool WaitFor(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
                Pump(20);
            return condition();
        }

        public static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static object Call(object form, string method, params object[] args)
        {
            try
            {
                return form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Brings the button's tab to the front and clicks it, as a user would: after the window has
        /// drawn what the last step changed.
        /// </summary>
        public void Click(Form form, string button)
        {
            Pump(300);
            Control control = form.Controls.Find(button, true)[0];
            for (Control parent = control.Parent; parent != null; parent = parent.Parent)
                if (parent is TabPage)
                    ((TabControl)parent.Parent).SelectedTab = (TabPage)parent;
            ((Button)control).PerformClick();
        }

        /// <summary>The serial ports as the program's own SerialPort lists them.</summary>
        public static string[] PortNames()
        {
            Type port = typeof(frmPCInterface).GetField("serialPort1", BindingFlags.NonPublic | BindingFlags.Instance).FieldType;
            return (string[])port.GetMethod("GetPortNames").Invoke(null, null);
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using KMain.KControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives the programs' windows as a user would: answers modal dialogs as they open, clicks
    /// buttons and menu items, and pumps the message loop while waiting.
    /// </summary>
    /// <summary>A test that shows windows: Ui starts with it and is checked when it ends.</summary>
    public abstract class UiTest : IDisposable
    {
        protected UiTest()
        {
            Ui.Start();
        }

        public virtual void Dispose()
        {
            Ui.Finish();
        }
    }

    public static class Ui
    {
        static readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> expected = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        static readonly Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();
        /// <summary>The title and texts of every modal dialog shown since Start.</summary>
        public static readonly List<string> Shown = new List<string>();
        static System.Windows.Forms.Timer timer;
        static int acting;

        /// <summary>True while an expected dialog has not shown or its action has not ended.</summary>
        public static bool Pending { get { return expected.Count > 0 || acting > 0; } }

        /// <summary>The first exception that an action on a dialog threw.</summary>
        public static Exception Failure;

        /// <summary>Called first by every test that shows a window.</summary>
        public static void Start()
        {
            Failure = null;
            expected.Clear();
            acting = 0;
            seen.Clear();
            Shown.Clear();
            if (timer != null)
                timer.Dispose();
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += Tick;
            timer.Start();
        }

        /// <summary>Acts on the next modal dialog of type T once it shows.</summary>
        public static void Expect<T>(Action<T> act) where T : Form
        {
            expected.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => act((T)f)));
        }

        /// <summary>Presses the button with this caption on the next modal dialog of type T.</summary>
        public static void Answer<T>(string caption) where T : Form
        {
            Expect<T>(f => Press(f, caption));
        }

        /// <summary>Called last: fails the test with what went wrong in a dialog, or a dialog that never showed.</summary>
        public static void Finish()
        {
            timer.Dispose();
            timer = null;
            if (Failure != null)
                throw new Exception("An action on a dialog failed", Failure);
            if (expected.Count > 0)
                throw new Exception("A dialog that was expected never showed; dialogs shown: " + string.Join(" / ", Shown));
        }

        static void Tick(object sender, EventArgs e)
        {
            // A dialog that is shown again, such as a file dialog, counts as new.
            foreach (Form hidden in seen.Keys.Where(f => !f.Visible).ToList())
                seen.Remove(hidden);
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || !form.Modal)
                    continue;
                if (seen.ContainsKey(form))
                {
                    // A dialog nobody answers is closed after a while, so a failing test ends.
                    if (DateTime.Now - seen[form] > TimeSpan.FromSeconds(15))
                        form.DialogResult = DialogResult.Cancel;
                    continue;
                }
                seen[form] = DateTime.Now;
                Shown.Add(form.Text + ": " + string.Join(" ", All<Control>(form).Select(c => c is KButton ? ((KButton)c).ButtonText : c.Text)));
                // The first expectation that fits the dialog takes it.
                int match = expected.FindIndex(entry => entry.Key(form));
                if (match >= 0)
                {
                    // Run from the dialog's own message loop, not inside this tick, so that the
                    // timer goes on answering the dialogs that the action opens in turn.
                    Action<Form> act = expected[match].Value;
                    expected.RemoveAt(match);
                    Form dialog = form;
                    acting++;
                    dialog.BeginInvoke((MethodInvoker)delegate { Act(act, dialog); });
                }
            }
        }

        static void Act(Action<Form> act, Form dialog)
        {
            try
            {
                act(dialog);
                acting--;
            }
            catch (Exception error)
            {
                // The test fails with it when it ends, and the dialog closes.
                if (Failure == null)
                    Failure = error is TargetInvocationException ? error.InnerException : error;
                acting--;
                dialog.DialogResult = DialogResult.Cancel;
            }
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    yield return (T)c;
                foreach (T inner in All<T>(c))
                    yield return inner;
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>A click as the mouse gives it: the control's own OnClick.</summary>
        public static void Click(Control control)
        {
            control.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { EventArgs.Empty });
        }

        public static void Press(Control parent, string caption)
        {
            Click(All<KButton>(parent).First(b => b.ButtonText == caption));
        }

        /// <summary>Types into an edit box as the user does, so that it counts as an edit.</summary>
        public static void Type(KEdit edit, string text)
        {
            All<TextBox>(edit).First().Text = text;
        }

        /// <summary>Picks the file in the next file dialog: its name typed in, then Open.</summary>
        public static void ChooseFile(string path)
        {
            expected.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "DialogForm", f =>
            {
                All<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                All<Button>(f).First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            }));
        }

        /// <summary>A mouse button pressed at one point of the control, moved and let go at another.</summary>
        public static void Drag(Control control, Point from, Point to)
        {
            Mouse(control, "OnMouseDown", from);
            Mouse(control, "OnMouseMove", to);
            Mouse(control, "OnMouseUp", to);
        }

        static void Mouse(Control control, string handler, Point at)
        {
            control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Reads a private field of a form, such as a designer's control.</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }
    }
}

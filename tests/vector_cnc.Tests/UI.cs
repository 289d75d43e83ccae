using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using vector_cnc;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace vector_cnc.Tests
{
    /// <summary>
    /// Drives the program as a user does: opens the main window, clicks its controls and answers
    /// the modal dialogs that a click opens.
    /// </summary>
    static class UI
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static Form1 Open()
        {
            var form = new Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static List<Form1.Figure> F => Form1.F;

        /// <summary>A control or state field of the main window or a dialog, by name.</summary>
        public static T Get<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, Any).GetValue(owner);

        /// <summary>A control of a dialog, by its Name.</summary>
        public static T Find<T>(Control owner, string name) where T : Control =>
            (T)owner.Controls.Find(name, true).Single();

        /// <summary>Clicks the button or menu item held in the main window's field of that name.</summary>
        public static void Click(Form1 form, string name)
        {
            object c = Get<object>(form, name);
            if (c is Button b) b.PerformClick();
            else ((ToolStripItem)c).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Runs <paramref name="action"/> while answering, in order, each modal form that it opens;
        /// fails unless every answer was used.
        /// </summary>
        public static void Answering(Action action, params Action<Form>[] answers)
        {
            var handled = new HashSet<Form>();
            int next = 0;
            Exception error = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var open = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();
                // After a failure every modal form is closed, so the test fails instead of waiting.
                if (error != null) { open.ForEach(f => f.Close()); return; }
                Form modal = open.LastOrDefault(f => !handled.Contains(f));
                if (modal == null) return;
                handled.Add(modal);
                if (next == answers.Length) { error = new InvalidOperationException("Unanswered: " + modal.Text); return; }
                Action<Form> answer = answers[next++];
                // Answered after the tick, so a message that the answer opens meets a later tick.
                modal.BeginInvoke((Action)(() =>
                {
                    try { answer(modal); }
                    catch (Exception ex) { error = ex; }
                }));
            };
            timer.Start();
            try { action(); Application.DoEvents(); }
            finally { timer.Stop(); timer.Dispose(); }
            if (error != null) throw error;
            Assert.Equal(answers.Length, next);
        }

        /// <summary>Fills the named text boxes of a dialog, then clicks its button of that text.</summary>
        public static Action<Form> Fill(string button, params (string name, string text)[] fields) => dlg =>
        {
            foreach (var (name, text) in fields) Find<Control>(dlg, name).Text = text;
            Press(dlg, button);
        };

        public static void Press(Form dlg, string text) =>
            All<Button>(dlg).First(b => b.Text.Replace("&", "") == text).PerformClick();

        public static Action<Form> Ok => dlg => Press(dlg, "OK");
        public static Action<Form> Cancel => dlg => Press(dlg, "Cancel");

        /// <summary>Answers Mono's Open or Save file dialog with a full path.</summary>
        public static Action<Form> FileName(string path) => dlg =>
        {
            All<ComboBox>(dlg).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            Press(dlg, dlg.Text == "Save" || dlg.Text.StartsWith("Save") ? "Save" : "Open");
        };

        public static IEnumerable<T> All<T>(Control c) where T : Control =>
            c.Controls.Cast<Control>().SelectMany(x => (x is T t ? new[] { t } : new T[0]).Concat(All<T>(x)));

        public static string Temp(string name, string text = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "vector_cnc_tests");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            if (File.Exists(path)) File.Delete(path);
            if (text != null) File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Raises a mouse event (OnMouseMove, OnMouseDown, OnMouseUp) of the drawing at a place in mm.</summary>
        public static void Mouse(Form1 form, string on, MouseButtons button, double x, double y)
        {
            float s = Get<float>(form, "scale");
            PointF o = Get<PointF>(form, "offset");
            typeof(Control).GetMethod(on, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Get<PictureBox>(form, "pictureBox1"),
                new object[] { new MouseEventArgs(button, 1, (int)Math.Round(x * s + o.X), (int)Math.Round(y * s + o.Y), 0) });
        }

        /// <summary>A figure from points given in mm.</summary>
        public static Form1.Figure Fig(params double[] mm)
        {
            var pts = new Point[mm.Length / 2];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = new Point((int)Math.Round(mm[2 * i] * 1000), (int)Math.Round(mm[2 * i + 1] * 1000));
            return new Form1.Figure { figs = pts };
        }
    }
}

/*
 * Checks the main window's wiring from outside. The program's entry point must open a titled
 * window with its menus. Each listed button and menu item must have exactly the expected Click
 * handler, and clicking all of them in turn must not throw. Handler names are read by reflection
 * from the non-public event list every Component keeps. The run-all test closes any dialog a click
 * opens with its own timer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using vector_cnc;
using Xunit;

namespace vector_cnc.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void Start_opens_the_main_window_with_its_menus()
        {
            Form1 main = null;
            string[] menus = null, items = null;
            // Polls every 100 ms from the message loop that the program's Main starts, since the
            // Invoke below blocks this thread until that loop ends.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                main = Application.OpenForms.OfType<Form1>().FirstOrDefault();
                // Waits until the window exists and is shown before reading its menus.
                if (main == null || !main.Visible) return;
                timer.Stop();
                menus = UI.Get<MenuStrip>(main, "menuStrip1").Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                items = UI.Get<ToolStripMenuItem>(main, "fileToolStripMenuItem").DropDownItems
                    .Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                // Closing the main window ends the message loop inside the entry point, so the
                // Invoke returns and the asserts run.
                main.Close();
            };
            timer.Start();
            // Runs the assembly's entry point on this thread with no arguments.
            typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
            Assert.Equal("PRO CNC Draw", main.Text);
            Assert.Contains(menus, t => t.Contains("File"));
            // The File menu must hold at least 13 items.
            Assert.True(items.Length >= 13);
        }

        /// <summary>
        /// Controls whose Click handler is the control's name plus _Click; the run-all test also
        /// clicks every one of them.
        /// </summary>
        static readonly string[] ButtonsToOwnHandler =
        {
            "CCW_btn", "CW_btn", "DEL_btn", "Fit_obj_btn", "JoinObj_Distance", "Pocket_islbtn", "Redo_btn", "Sel_btn",
            "SeqMillBtn", "Undo_btn", "Unsel_btn", "btn_pts_join", "btn_select_join", "close_obj_btn", "combifgis_1",
            "crossinf_figs_btn", "cut_btn", "delall_btn", "eq_all_sizes_btn", "flip_H_btn", "flip_V_btn", "gen_ofs_btn",
            "intersect_1_btn", "intersect_btn", "jump_to_obj_btn", "sel_drill_btn", "sel_obj_btn", "set_origin_pos_btn",
            "set_pivotB_pos_btn", "set_pivot_pos_btn", "show_dir", "show_toolpthbtn", "sizepos_btn", "tooldbtn",
            "tooldepthbtn", "toolfbtn", "toolpassbtn", "work_obj_btn", "work_pt_btn", "work_seg_btn",
            "openToolStripMenuItem", "openAppendToolStripMenuItem", "saveToolStripMenuItem", "saveAsToolStripMenuItem",
            "closeToolStripMenuItem", "importGerberToolStripMenuItem", "importDrillToolStripMenuItem",
            "importGCodeToolStripMenuItem", "exportDXFToolStripMenuItem", "exportGCodeToolStripMenuItem",
            "gerberSettingsToolStripMenuItem", "gCodeSettingsToolStripMenuItem", "aboutToolStripMenuItem",
            "putPivotAToolStripMenuItem", "putPivotBToolStripMenuItem", "placeOriginToolStripMenuItem",
            "breakApartToolStripMenuItem", "deleteToolStripMenuItem", "positionToolStripMenuItem",
            "deleteToolStripMenuItem1", "sizeAndPositionToolStripMenuItem", "flipHToolStripMenuItem",
            "flipVToolStripMenuItem", "toolDiameterToolStripMenuItem", "feedToolStripMenuItem", "depthToolStripMenuItem",
            "passDepthToolStripMenuItem", "toolRCompensationToolStripMenuItem", "reversePathToolStripMenuItem",
            "closeObjectToolStripMenuItem", "deleteToolStripMenuItem2",
        };

        /// <summary>The handlers that the event of a component calls, by method name.</summary>
        static string[] Handlers(object component, string evt)
        {
            // Event keys are static fields, public or not.
            const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            // A Component keeps the handlers of all its events in one EventHandlerList, keyed by a
            // static object per event. The property that exposes that list is non-public.
            var events = (EventHandlerList)typeof(Component)
                .GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component);
            // Walks up from the concrete type, because the key field can be declared on a base
            // class.
            for (Type t = component.GetType(); t != null; t = t.BaseType)
            {
                // Accepts both key naming forms, for example ClickEvent or EventClick.
                FieldInfo key = t.GetField(evt + "Event", Static) ?? t.GetField("Event" + evt, Static);
                // Returns the attached method names in invocation order. If the key exists but no
                // handler is attached, it returns an empty array.
                if (key != null)
                    return events[key.GetValue(null)]?.GetInvocationList().Select(d => d.Method.Name).ToArray() ?? new string[0];
            }
            // No type in the chain has a key for this event name.
            throw new MissingFieldException(component.GetType().Name, evt);
        }

        [Fact]
        public void Every_button_and_menu_item_is_wired_to_its_handler()
        {
            using (Form1 form = UI.Open())
            {
                foreach (string name in ButtonsToOwnHandler)
                    Assert.Equal(new[] { name + "_Click" }, Handlers(UI.Get<Component>(form, name), "Click"));
                // These three controls use handlers with other names: copy_btn_Click_1,
                // paste_btn_Click_1 and button4_Click.
                Assert.Equal(new[] { "copy_btn_Click_1" }, Handlers(UI.Get<Component>(form, "copy_btn"), "Click"));
                Assert.Equal(new[] { "paste_btn_Click_1" }, Handlers(UI.Get<Component>(form, "paste_btn"), "Click"));
                Assert.Equal(new[] { "button4_Click" }, Handlers(UI.Get<Component>(form, "toolcompbtn"), "Click"));
                foreach (string name in new[] { "show_pivotA_box", "show_pivotB_box" })
                    Assert.Equal(new[] { name + "_CheckedChanged" }, Handlers(UI.Get<Component>(form, name), "CheckedChanged"));
                // timer1 must already be running once the form is open.
                Assert.True(UI.Get<Timer>(form, "timer1").Enabled);
            }
        }

        [Fact]
        public void Every_button_and_menu_item_runs_its_job_without_an_exception()
        {
            using (Form1 form = UI.Open())
            {
                // Two overlapping 10 mm squares, both selected, give input to commands that work
                // on selected or crossing figures.
                UI.F.Add(UI.Fig(0, 0, 10, 0, 10, 10, 0, 10, 0, 0));
                UI.F.Add(UI.Fig(5, 5, 15, 5, 15, 15, 5, 15, 5, 5));
                UI.F.ForEach(f => f.selected = true);
                // Whatever a click opens (a dialog, a message, a file dialog) is closed unanswered.
                var closer = new Timer { Interval = 100 };
                // Every 100 ms, any visible modal form is closed unanswered, so a click that opens
                // a dialog returns instead of waiting.
                closer.Tick += (s, e) =>
                {
                    foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                        modal.Close();
                };
                closer.Start();
                try
                {
                    // The three controls with differently named handlers are clicked after the
                    // listed ones.
                    foreach (string name in ButtonsToOwnHandler.Concat(new[] { "copy_btn", "paste_btn", "toolcompbtn" }))
                    {
                        UI.Click(form, name);
                        // Repaints after each click, so drawing the changed figures also runs
                        // within this test.
                        form.Refresh();
                    }
                }
                finally { closer.Dispose(); }
            }
        }
    }
}

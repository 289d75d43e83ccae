/*
 * Holds the state of a WinForms drawing editor: the shared figure list F, view zoom and offset,
 * hover and join indices, undo and redo history, import settings for Gerber and drill files, and
 * G-code export parameters. The constructor builds the controls first, then routes pictureBox1's
 * paint, mouse and key events to the form's handlers. It loads the saved import and export
 * parameters and attaches tooltips. Changes to status_var raise CounterChanged, and the form
 * listens to that event itself through Form1_CounterChanged. One constant in obj, segment and pt
 * picks whether edits act on whole objects, segments or points.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using static vector_cnc.Form1;
using System.Resources;
using ClipperLib;

namespace vector_cnc
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Four distinct public integer codes, 211 to 214, that other classes can compare values
        /// against.
        /// </summary>
        public const int Ftrack = 211;
        public const int Fpad = 212;
        public const int Fpolygon = 213;
        public const int Fline = 214;
        /// <summary>
        /// Starts null, so code that reads it must handle a list that was never created.
        /// </summary>
        private List<int> mill_order_indx = null;
        /// <summary>
        /// The constructor copies this into the window caption.
        /// </summary>
        private string title = "PRO CNC Draw";
        private double LcircleD = 0.1;
        private double all_size_x = 3;
        private double all_size_y = 3;
        private bool showtoolpath = false;
        private bool showdirection = false;
        private int menu_available = 0;
        private bool selected_figures = false;
        /// <summary>
        /// -1 is the starting value here and in the fields below; list indices are 0 or more, so -1
        /// can never match a real figure or point.
        /// </summary>
        private int Join_obj_indx = -1;
        private int Join_obj_pindx = -1;
        private int hover_obekt_indx = -1;  // objekt index that mouse hovering on
        private int hover_pt_indx = -1;     // point index that mouse hovering on
        private Figure hoverFigure = null;
        /// <summary>
        /// PointF fields start at (0, 0) until assigned.
        /// </summary>
        private PointF originWorld;
        private PointF pivotWorld;
        private PointF pivotGoWorld;

        /// <summary>
        /// Values for obj_pt_segment; the constructor starts the editor in whole-object mode.
        /// </summary>
        public const int obj = 0;
        public const int segment = 1;
        public const int pt = 2;

        private int obj_pt_segment = obj;


        /// <summary>
        /// Values for status_var; the backing field starts at the int default 0, which equals
        /// status_free.
        /// </summary>
        private const int status_free = 0;
        private const int status_mill_order = 1;
        private const int status_select_join_obj = 2;
        private const int status_point_join_obj = 3;
        
        private int _status_var;
        /// <summary>
        /// Setting the same value again does nothing, and a real change raises CounterChanged with
        /// the old and new values: assigning 2 while it holds 0 fires once with (0, 2), and
        /// assigning 2 again fires nothing.
        /// </summary>
        public int status_var
        {
            get => _status_var;
            set
            {
                if (_status_var != value)
                {
                    // The old value is saved before the field is overwritten so the event can
                    // report both values.
                    int old = _status_var;
                    _status_var = value;

                    // Raised after the field is updated, so a handler that reads status_var sees
                    // the new value; the null-conditional call skips the raise when nobody has
                    // subscribed.
                    CounterChanged?.Invoke(this,
                        new IntChangedEventArgs(old, value));
                }
            }
        }
        /// <summary>
        /// The constructor subscribes Form1_CounterChanged as its last event hookup.
        /// </summary>
        public event EventHandler<IntChangedEventArgs> CounterChanged;
        private List<Figure> toolpath = new List<Figure>();
        private List<Figure> clipboardFigures = new List<Figure>();
        /// <summary>
        /// Each entry is a whole List&lt;Figure&gt; snapshot rather than a single change.
        /// </summary>
        private Stack<List<Figure>> undoStack = new Stack<List<Figure>>();
        private Queue<List<Figure>> undoQueue = new Queue<List<Figure>>();
        private Stack<List<Figure>> redoStack = new Stack<List<Figure>>();
        private Queue<List<Figure>> redoQueue = new Queue<List<Figure>>();
        private bool isDragging = false;
        /// <summary>
        /// Starting zoom factor of 2.0, used together with offset for the view.
        /// </summary>
        private float scale = 2.0f;
        private PointF offset = new PointF(100, 100);  // global x,y offset of draw
        private bool panning = false;
        private Point lastMouse;
        private Size rulerSize = new Size(30, 30);
        private Point currentMouse;
        /// <summary>
        /// Field initializers run before the constructor body, so load_gerber_par() in the
        /// constructor can replace these starting values.
        /// </summary>
        public bool gerb_inch = true;
        public int gerb_int_val = 2;
        public int gerb_dec_val = 3;
        public int gerb_track_import = 3; //by default 3mm

        /// <summary>
        /// Starting values for drill import, which the Gerber settings load can also change.
        /// </summary>
        public bool drl_inch = true;
        public int drl_int_val = 2;
        public int drl_dec_val = 3;
        public bool drl_inc_abs = false;
        public int drl_holes_import = 1;
        public float drl_tool_diam = 1f;

        public const int p_union = 1;
        public const int p_differ = 2;
        public const int p_xor = 3;
        public const int p_intersect = 4;

        /// <summary>
        /// Static, so one list is shared by every Form1 and by other classes; each Form1
        /// constructor assigns a new empty list, which replaces whatever an earlier instance held.
        /// </summary>
        public static List<Figure> F; // list of all figures with points
        /// <summary>
        /// Static like F, so every caller sees the same selected operation.
        /// </summary>
        public static int poli_union_flag; // boolean operation of CombineObjectsGerber: p_union..p_intersect
        private string fName = ""; // the open project file, "" when none

        /// <summary>
        /// These have no initializers and hold 0 or false until assigned; the constructor calls
        /// load_g_code_par() before any user input reaches them.
        /// </summary>
        public float clearance;
        public float feedclearance;
        public float F2_drill_feed;  // plunge depth to drill
        public float F3_raise_feed; // up movement
        public float F4_fast_bw_objects; // move between non-cutting objects
        public int Pause_clearance; // clearance rapid or very slow down
        public bool Go_to_C_bw_Passes; // move clearance between passes
        public int how_to_export_feed; //all/only cutting/only drill feed codes to G code export

        /// <summary>
        /// Starts null, like mill_order_indx.
        /// </summary>
        private List<Point> figs_cur = null;
        private double value_asc;
        private int hover_point;
        private int hover_point1;
        private const int MaxHistory = 20; // Maximum number of states to save
        private Point dragStart;
        private Point dragEnd;
        private const int DragThreshold = 4;
        private const double   SelectionTolerancePixels = 3.0;
        public string g_code_file_ext;

        /// <summary>
        /// The control fields below are null until InitializeComponent() creates them, which is why
        /// the constructor calls it before touching any control.
        /// </summary>
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem importDXFToolStripMenuItem;
        private MenuStrip menuStrip1;
        private Panel panel1;
        private PictureBox pictureBox1;
        private Panel panel2;
        private Panel panel3;
        private Label fig_count_lbl;
        private Label label2;
        private Label hoverFig_lbl;
        private Label label1;
        private Button combifgis_1;
        private Button intersect_btn;
        private Button intersect_1_btn;
        private GroupBox groupBox1;
        private Button set_origin_pos_btn;
        private Button set_pivot_pos_btn;
        private ToolStripMenuItem importGerberToolStripMenuItem;
        private ToolStripMenuItem importDrillToolStripMenuItem;
        private Button set_pivotB_pos_btn;
        private CheckBox click_pivotA;
        private CheckBox show_pivotA_box;
        private CheckBox click_pivotB;
        private CheckBox show_pivotB_box;
        private ToolStripMenuItem gerberSettingsToolStripMenuItem;
        private Button toolpassbtn;
        private Button toolfbtn;
        private Button tooldbtn;
        private Button toolcompbtn;
        private Button tooldepthbtn;
        private Label label14;
        private Label label11;
        private Label label12;
        private Label label10;
        private Label label9;
        private Label toolComp_lbl;
        private Label toolDpth_lbl;
        private Label toolF_lbl;
        private Label toolP_lbl;
        private Label toolD_lbl;
        private Label label13;
        private Button Pocket_islbtn;
        private Label MSpt_ylbl;
        private Label LSpt_ylbl;
        private Label label21;
        private Label MSpt_xlbl;
        private Label LSpt_xlbl;
        private Label label18;
        private Label label17;
        private Label label16;
        private Panel panel6;
        private ToolStripMenuItem importGCodeToolStripMenuItem;
        private ToolStripMenuItem exportDXFToolStripMenuItem;
        private ToolStripMenuItem exportGCodeToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private Button show_toolpthbtn;
        private Button gen_ofs_btn;
        private ToolTip toolTip1;
        private Panel panel7;
        private Button Sel_btn;
        private Button sel_obj_btn;
        private Button sel_drill_btn;
        private Button Fit_obj_btn;
        private Button Unsel_btn;
        private Button DEL_btn;
        private Button Undo_btn;
        private Button Redo_btn;
        private Button JoinObj_Distance;
        private Button btn_select_join;
        private Label label26;
        private Label Hpt_ylbl;
        private Label Hpt_xlbl;
        private Label label19;
        private ContextMenuStrip Points_menu;
        private ToolStripMenuItem pointsToolStripMenuItem;
        private ToolStripMenuItem putPivotAToolStripMenuItem;
        private ToolStripMenuItem putPivotBToolStripMenuItem;
        private ToolStripMenuItem placeOriginToolStripMenuItem;
        private ToolStripMenuItem breakApartToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem positionToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem1;
        private Button delall_btn;
        private Button sizepos_btn;
        private Button close_obj_btn;
        private Button flip_H_btn;
        private Button flip_V_btn;
        private Button paste_btn;
        private Button cut_btn;
        private Button copy_btn;
        private ComboBox obj_num_box;
        private Button jump_to_obj_btn;
        private Label label23;
        private Label label25;
        private Label label29;
        private Label label28;
        private Label label27;
        private Button eq_all_sizes_btn;
        private Label label30;
        private Button CW_btn;
        private Button CCW_btn;
        private NumericUpDown angle_numUpDn;
        private Label label32;
        private Label label31;
        private Label label3;
        private ToolStripMenuItem objectToolStripMenuItem;
        private ToolStripMenuItem reversePathToolStripMenuItem;
        private Button show_dir;
        private Button SeqMillBtn;
        private Label label7;
        private Label label8;
        private Label label15;
        private Label label4;
        private Label label5;
        private Label label6;
        private ToolStripMenuItem gCodeSettingsToolStripMenuItem;
        private Label pts_count_lbl;
        private Label label20;
        private Label min_max_pts_lbl;
        private Label label22;
        private ToolStripMenuItem saveToolStripMenuItem;
        private Panel panel4;
        private ToolStripMenuItem sizeAndPositionToolStripMenuItem;
        private ToolStripMenuItem flipHToolStripMenuItem;
        private ToolStripMenuItem flipVToolStripMenuItem;
        private ToolStripMenuItem toolDiameterToolStripMenuItem;
        private ToolStripMenuItem feedToolStripMenuItem;
        private ToolStripMenuItem depthToolStripMenuItem;
        private ToolStripMenuItem passDepthToolStripMenuItem;
        private ToolStripMenuItem toolRCompensationToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private Label closelbl;
        private Label label24;
        private ToolStripMenuItem deleteToolStripMenuItem2;
        private ToolStripMenuItem closeObjectToolStripMenuItem;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private Button crossinf_figs_btn;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripMenuItem openAppendToolStripMenuItem;
        private Label status_lbl;
        private Button btn_pts_join;
        private Button work_obj_btn;
        private Button work_seg_btn;
        private Button work_pt_btn;
        private ListBox menubox;
        /// <summary>
        /// With System.Windows.Forms imported and no other timer namespace, this is the Windows
        /// Forms timer, so its Tick runs on the UI thread.
        /// </summary>
        private Timer timer1;
        private System.ComponentModel.IContainer components = null;

        public Form1()
        {
            // Must come first, because every following line uses controls it creates; run earlier,
            // they would throw NullReferenceException.
            InitializeComponent();
            this.Text = title;
            // The form receives key events before the focused control does.
            KeyPreview = true;
            // The shared figure list starts empty for this window.
            F = new List<Figure>();
            // A PictureBox does not take focus by default; TabStop and Focus() let it receive key
            // input.
            pictureBox1.TabStop = true;
            pictureBox1.Focus();
            // Takes focus whenever the pointer enters, so keyboard and mouse wheel input reach its
            // handlers without a click first.
            pictureBox1.MouseEnter += (s, e) => pictureBox1.Focus();
            pictureBox1.Paint += PictureBox1_Paint;
            pictureBox1.MouseWheel += PictureBox1_MouseWheel;
            pictureBox1.MouseDown += PictureBox1_MouseDown;
            pictureBox1.MouseMove += PictureBox1_MouseMove;
            pictureBox1.MouseUp += PictureBox1_MouseUp;
            pictureBox1.MouseClick += PictureBox1_MouseClick;
            pictureBox1.KeyDown += PictureBox1_KeyDown;
            // The canvas background is dark gray, RGB 30, 30, 30.
            pictureBox1.BackColor = Color.FromArgb(30, 30, 30);
            pictureBox1.TabStop = true;
            // Both loads run after the controls exist and before the user can act, so handlers see
            // the loaded values, not the field initializers.
            load_gerber_par();
            load_g_code_par();

            // A local ToolTip, separate from the toolTip1 field. Delays are in milliseconds: a tip
            // appears 500 ms after hovering, stays 5000 ms, and shows 200 ms after moving to the
            // next control.
            ToolTip toolTip = new ToolTip();
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 500;
            toolTip.ReshowDelay = 200;
            toolTip.ShowAlways = true;
            // Balloon style shows each tip in a rounded callout.
            toolTip.IsBalloon = true;
            toolTip.SetToolTip(gen_ofs_btn, "Generate Offset figure");
            toolTip.SetToolTip(show_toolpthbtn, "Show/hide toolpath");
            toolTip.SetToolTip(Undo_btn, "Undo");
            toolTip.SetToolTip(Redo_btn, "Redo");
            toolTip.SetToolTip(DEL_btn, "Delete selected");
            toolTip.SetToolTip(delall_btn, "Delete all");
            toolTip.SetToolTip(flip_V_btn, "Flip vertical");
            toolTip.SetToolTip(flip_H_btn, "Flip horizontal");
            toolTip.SetToolTip(close_obj_btn, "Close object - first-last point");
            toolTip.SetToolTip(sel_drill_btn, "Select drills");
            toolTip.SetToolTip(sel_obj_btn, "Select non drills");
            toolTip.SetToolTip(Sel_btn, "Select all");
            toolTip.SetToolTip(Unsel_btn, "Unselect all");
            toolTip.SetToolTip(Fit_obj_btn, "Fit all objects");
            toolTip.SetToolTip(JoinObj_Distance, "Auto join near objects");
            toolTip.SetToolTip(btn_select_join, "Select objects to join");
            toolTip.SetToolTip(sizepos_btn, "Size and Position");
            toolTip.SetToolTip(eq_all_sizes_btn, "Equalize sizes of all selected objects");
            toolTip.SetToolTip(show_dir, "Show points direction form green to red");
            toolTip.SetToolTip(SeqMillBtn, " Set objects milling order by click");
            toolTip.SetToolTip(crossinf_figs_btn, "Add intesection points of two selected obejcts");
            toolTip.SetToolTip(btn_pts_join, "Join two selected points");
            toolTip.SetToolTip(work_obj_btn, "Work with whole objects");
            toolTip.SetToolTip(work_pt_btn, "Work with points");
            toolTip.SetToolTip(work_seg_btn, "Work with segments");

            // The editor starts in whole-object mode.
            obj_pt_segment = obj;
            // Subscribing here means any later status_var change runs Form1_CounterChanged.
            CounterChanged += Form1_CounterChanged;

            // menubox is set up as a display-only list. SelectionMode.None stops items from being
            // selected, and in WinForms code that sets its SelectedIndex would throw.
            menubox.SelectionMode = SelectionMode.None;
            menubox.AllowDrop = false;
            menubox.MouseDown += (s, e) => { };
            // Every key press is suppressed, so the keyboard cannot act on the list.
            menubox.KeyDown += (s, e) => { e.SuppressKeyPress = true; };
        }

    }
}

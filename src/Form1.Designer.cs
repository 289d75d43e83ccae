using System.Drawing;
using System.Windows.Forms;

namespace vector_cnc
{
    partial class Form1
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.openToolStripMenuItem = new ToolStripMenuItem();
            this.openAppendToolStripMenuItem = new ToolStripMenuItem();
            this.saveToolStripMenuItem = new ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new ToolStripMenuItem();
            this.closeToolStripMenuItem = new ToolStripMenuItem();
            this.importGerberToolStripMenuItem = new ToolStripMenuItem();
            this.importDrillToolStripMenuItem = new ToolStripMenuItem();
            this.importGCodeToolStripMenuItem = new ToolStripMenuItem();
            this.importDXFToolStripMenuItem = new ToolStripMenuItem();
            this.exportDXFToolStripMenuItem = new ToolStripMenuItem();
            this.exportGCodeToolStripMenuItem = new ToolStripMenuItem();
            this.gerberSettingsToolStripMenuItem = new ToolStripMenuItem();
            this.gCodeSettingsToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.Points_menu = new ContextMenuStrip(this.components);
            this.pointsToolStripMenuItem = new ToolStripMenuItem();
            this.putPivotAToolStripMenuItem = new ToolStripMenuItem();
            this.putPivotBToolStripMenuItem = new ToolStripMenuItem();
            this.placeOriginToolStripMenuItem = new ToolStripMenuItem();
            this.breakApartToolStripMenuItem = new ToolStripMenuItem();
            this.deleteToolStripMenuItem = new ToolStripMenuItem();
            this.positionToolStripMenuItem = new ToolStripMenuItem();
            this.deleteToolStripMenuItem1 = new ToolStripMenuItem();
            this.objectToolStripMenuItem = new ToolStripMenuItem();
            this.sizeAndPositionToolStripMenuItem = new ToolStripMenuItem();
            this.flipHToolStripMenuItem = new ToolStripMenuItem();
            this.flipVToolStripMenuItem = new ToolStripMenuItem();
            this.toolDiameterToolStripMenuItem = new ToolStripMenuItem();
            this.feedToolStripMenuItem = new ToolStripMenuItem();
            this.depthToolStripMenuItem = new ToolStripMenuItem();
            this.passDepthToolStripMenuItem = new ToolStripMenuItem();
            this.toolRCompensationToolStripMenuItem = new ToolStripMenuItem();
            this.reversePathToolStripMenuItem = new ToolStripMenuItem();
            this.closeObjectToolStripMenuItem = new ToolStripMenuItem();
            this.deleteToolStripMenuItem2 = new ToolStripMenuItem();
            this.timer1 = new Timer(this.components);
            this.toolTip1 = new ToolTip(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.pictureBox1 = new PictureBox();
            this.panel7 = new Panel();
            this.Undo_btn = new Button();
            this.Redo_btn = new Button();
            this.cut_btn = new Button();
            this.copy_btn = new Button();
            this.paste_btn = new Button();
            this.DEL_btn = new Button();
            this.delall_btn = new Button();
            this.Sel_btn = new Button();
            this.Unsel_btn = new Button();
            this.sel_drill_btn = new Button();
            this.sel_obj_btn = new Button();
            this.Fit_obj_btn = new Button();
            this.work_obj_btn = new Button();
            this.work_seg_btn = new Button();
            this.work_pt_btn = new Button();
            this.show_toolpthbtn = new Button();
            this.show_dir = new Button();
            this.SeqMillBtn = new Button();
            this.flip_H_btn = new Button();
            this.flip_V_btn = new Button();
            this.close_obj_btn = new Button();
            this.sizepos_btn = new Button();
            this.eq_all_sizes_btn = new Button();
            this.btn_select_join = new Button();
            this.btn_pts_join = new Button();
            this.JoinObj_Distance = new Button();
            this.crossinf_figs_btn = new Button();
            this.combifgis_1 = new Button();
            this.intersect_btn = new Button();
            this.intersect_1_btn = new Button();
            this.gen_ofs_btn = new Button();
            this.Pocket_islbtn = new Button();
            this.panel4 = new Panel();
            this.status_lbl = new Label();
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.fig_count_lbl = new Label();
            this.label2 = new Label();
            this.hoverFig_lbl = new Label();
            this.label20 = new Label();
            this.pts_count_lbl = new Label();
            this.label24 = new Label();
            this.closelbl = new Label();
            this.label22 = new Label();
            this.min_max_pts_lbl = new Label();
            this.label26 = new Label();
            this.label16 = new Label();
            this.label17 = new Label();
            this.label18 = new Label();
            this.LSpt_xlbl = new Label();
            this.LSpt_ylbl = new Label();
            this.label21 = new Label();
            this.MSpt_xlbl = new Label();
            this.MSpt_ylbl = new Label();
            this.label19 = new Label();
            this.Hpt_xlbl = new Label();
            this.Hpt_ylbl = new Label();
            this.label23 = new Label();
            this.obj_num_box = new ComboBox();
            this.jump_to_obj_btn = new Button();
            this.label8 = new Label();
            this.menubox = new ListBox();
            this.label7 = new Label();
            this.label15 = new Label();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.label13 = new Label();
            this.label9 = new Label();
            this.toolD_lbl = new Label();
            this.label3 = new Label();
            this.tooldbtn = new Button();
            this.label10 = new Label();
            this.toolF_lbl = new Label();
            this.label4 = new Label();
            this.toolfbtn = new Button();
            this.label11 = new Label();
            this.toolDpth_lbl = new Label();
            this.label5 = new Label();
            this.tooldepthbtn = new Button();
            this.label12 = new Label();
            this.toolP_lbl = new Label();
            this.label6 = new Label();
            this.toolpassbtn = new Button();
            this.label14 = new Label();
            this.toolComp_lbl = new Label();
            this.toolcompbtn = new Button();
            this.groupBox1 = new GroupBox();
            this.label25 = new Label();
            this.set_origin_pos_btn = new Button();
            this.label27 = new Label();
            this.set_pivot_pos_btn = new Button();
            this.click_pivotA = new CheckBox();
            this.show_pivotA_box = new CheckBox();
            this.label28 = new Label();
            this.set_pivotB_pos_btn = new Button();
            this.click_pivotB = new CheckBox();
            this.show_pivotB_box = new CheckBox();
            this.label32 = new Label();
            this.panel6 = new Panel();
            this.label29 = new Label();
            this.angle_numUpDn = new NumericUpDown();
            this.label30 = new Label();
            this.CCW_btn = new Button();
            this.CW_btn = new Button();
            this.label31 = new Label();
            this.menuStrip1.SuspendLayout();
            this.Points_menu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel7.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.angle_numUpDn)).BeginInit();
            this.SuspendLayout();
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem });
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.openToolStripMenuItem,
            this.openAppendToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.closeToolStripMenuItem,
            new ToolStripSeparator(),
            this.importGerberToolStripMenuItem,
            this.importDrillToolStripMenuItem,
            this.importGCodeToolStripMenuItem,
            this.importDXFToolStripMenuItem,
            new ToolStripSeparator(),
            this.exportDXFToolStripMenuItem,
            this.exportGCodeToolStripMenuItem,
            new ToolStripSeparator(),
            this.gerberSettingsToolStripMenuItem,
            this.gCodeSettingsToolStripMenuItem,
            new ToolStripSeparator(),
            this.aboutToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "File";
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "Open...";
            this.openToolStripMenuItem.Click += this.openToolStripMenuItem_Click;
            this.openAppendToolStripMenuItem.Name = "openAppendToolStripMenuItem";
            this.openAppendToolStripMenuItem.Text = "Open and append...";
            this.openAppendToolStripMenuItem.Click += this.openAppendToolStripMenuItem_Click;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += this.saveToolStripMenuItem_Click;
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Text = "Save as...";
            this.saveAsToolStripMenuItem.Click += this.saveAsToolStripMenuItem_Click;
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += this.closeToolStripMenuItem_Click;
            this.importGerberToolStripMenuItem.Name = "importGerberToolStripMenuItem";
            this.importGerberToolStripMenuItem.Text = "Import Gerber...";
            this.importGerberToolStripMenuItem.Click += this.importGerberToolStripMenuItem_Click;
            this.importDrillToolStripMenuItem.Name = "importDrillToolStripMenuItem";
            this.importDrillToolStripMenuItem.Text = "Import drill...";
            this.importDrillToolStripMenuItem.Click += this.importDrillToolStripMenuItem_Click;
            this.importGCodeToolStripMenuItem.Name = "importGCodeToolStripMenuItem";
            this.importGCodeToolStripMenuItem.Text = "Import G-code...";
            this.importGCodeToolStripMenuItem.Click += this.importGCodeToolStripMenuItem_Click;
            this.importDXFToolStripMenuItem.Name = "importDXFToolStripMenuItem";
            this.importDXFToolStripMenuItem.Text = "Import DXF...";
            this.exportDXFToolStripMenuItem.Name = "exportDXFToolStripMenuItem";
            this.exportDXFToolStripMenuItem.Text = "Export DXF...";
            this.exportDXFToolStripMenuItem.Click += this.exportDXFToolStripMenuItem_Click;
            this.exportGCodeToolStripMenuItem.Name = "exportGCodeToolStripMenuItem";
            this.exportGCodeToolStripMenuItem.Text = "Export G-code...";
            this.exportGCodeToolStripMenuItem.Click += this.exportGCodeToolStripMenuItem_Click;
            this.gerberSettingsToolStripMenuItem.Name = "gerberSettingsToolStripMenuItem";
            this.gerberSettingsToolStripMenuItem.Text = "Gerber / drill settings...";
            this.gerberSettingsToolStripMenuItem.Click += this.gerberSettingsToolStripMenuItem_Click;
            this.gCodeSettingsToolStripMenuItem.Name = "gCodeSettingsToolStripMenuItem";
            this.gCodeSettingsToolStripMenuItem.Text = "G-code settings...";
            this.gCodeSettingsToolStripMenuItem.Click += this.gCodeSettingsToolStripMenuItem_Click;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += this.aboutToolStripMenuItem_Click;
            //
            // Points_menu: item texts double as the shortcut list in menubox
            //
            this.Points_menu.Items.AddRange(new ToolStripItem[] {
            this.pointsToolStripMenuItem,
            this.deleteToolStripMenuItem1,
            this.objectToolStripMenuItem});
            this.pointsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.putPivotAToolStripMenuItem,
            this.putPivotBToolStripMenuItem,
            this.placeOriginToolStripMenuItem,
            this.breakApartToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.positionToolStripMenuItem});
            this.pointsToolStripMenuItem.Name = "pointsToolStripMenuItem";
            this.pointsToolStripMenuItem.Text = "Point";
            this.putPivotAToolStripMenuItem.Name = "putPivotAToolStripMenuItem";
            this.putPivotAToolStripMenuItem.Text = "Put pivot A - A";
            this.putPivotAToolStripMenuItem.Click += this.putPivotAToolStripMenuItem_Click;
            this.putPivotBToolStripMenuItem.Name = "putPivotBToolStripMenuItem";
            this.putPivotBToolStripMenuItem.Text = "Put pivot B - B";
            this.putPivotBToolStripMenuItem.Click += this.putPivotBToolStripMenuItem_Click;
            this.placeOriginToolStripMenuItem.Name = "placeOriginToolStripMenuItem";
            this.placeOriginToolStripMenuItem.Text = "Place origin - O";
            this.placeOriginToolStripMenuItem.Click += this.placeOriginToolStripMenuItem_Click;
            this.breakApartToolStripMenuItem.Name = "breakApartToolStripMenuItem";
            this.breakApartToolStripMenuItem.Text = "Break apart - S";
            this.breakApartToolStripMenuItem.Click += this.breakApartToolStripMenuItem_Click;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Text = "Delete point - Del";
            this.deleteToolStripMenuItem.Click += this.deleteToolStripMenuItem_Click;
            this.positionToolStripMenuItem.Name = "positionToolStripMenuItem";
            this.positionToolStripMenuItem.Text = "Point position - P";
            this.positionToolStripMenuItem.Click += this.positionToolStripMenuItem_Click;
            this.deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
            this.deleteToolStripMenuItem1.Text = "Delete segment - Del";
            this.deleteToolStripMenuItem1.Click += this.deleteToolStripMenuItem1_Click;
            this.objectToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.sizeAndPositionToolStripMenuItem,
            this.flipHToolStripMenuItem,
            this.flipVToolStripMenuItem,
            this.toolDiameterToolStripMenuItem,
            this.feedToolStripMenuItem,
            this.depthToolStripMenuItem,
            this.passDepthToolStripMenuItem,
            this.toolRCompensationToolStripMenuItem,
            this.reversePathToolStripMenuItem,
            this.closeObjectToolStripMenuItem,
            this.deleteToolStripMenuItem2});
            this.objectToolStripMenuItem.Name = "objectToolStripMenuItem";
            this.objectToolStripMenuItem.Text = "Object";
            this.sizeAndPositionToolStripMenuItem.Name = "sizeAndPositionToolStripMenuItem";
            this.sizeAndPositionToolStripMenuItem.Text = "Size and position - P";
            this.sizeAndPositionToolStripMenuItem.Click += this.sizeAndPositionToolStripMenuItem_Click;
            this.flipHToolStripMenuItem.Name = "flipHToolStripMenuItem";
            this.flipHToolStripMenuItem.Text = "Flip H - H";
            this.flipHToolStripMenuItem.Click += this.flipHToolStripMenuItem_Click;
            this.flipVToolStripMenuItem.Name = "flipVToolStripMenuItem";
            this.flipVToolStripMenuItem.Text = "Flip V - V";
            this.flipVToolStripMenuItem.Click += this.flipVToolStripMenuItem_Click;
            this.toolDiameterToolStripMenuItem.Name = "toolDiameterToolStripMenuItem";
            this.toolDiameterToolStripMenuItem.Text = "Tool diameter - T";
            this.toolDiameterToolStripMenuItem.Click += this.toolDiameterToolStripMenuItem_Click;
            this.feedToolStripMenuItem.Name = "feedToolStripMenuItem";
            this.feedToolStripMenuItem.Text = "Feed - F";
            this.feedToolStripMenuItem.Click += this.feedToolStripMenuItem_Click;
            this.depthToolStripMenuItem.Name = "depthToolStripMenuItem";
            this.depthToolStripMenuItem.Text = "Depth - D";
            this.depthToolStripMenuItem.Click += this.depthToolStripMenuItem_Click;
            this.passDepthToolStripMenuItem.Name = "passDepthToolStripMenuItem";
            this.passDepthToolStripMenuItem.Text = "Pass depth - S";
            this.passDepthToolStripMenuItem.Click += this.passDepthToolStripMenuItem_Click;
            this.toolRCompensationToolStripMenuItem.Name = "toolRCompensationToolStripMenuItem";
            this.toolRCompensationToolStripMenuItem.Text = "Tool R compensation - C";
            this.toolRCompensationToolStripMenuItem.Click += this.toolRCompensationToolStripMenuItem_Click;
            this.reversePathToolStripMenuItem.Name = "reversePathToolStripMenuItem";
            this.reversePathToolStripMenuItem.Text = "Reverse path - R";
            this.reversePathToolStripMenuItem.Click += this.reversePathToolStripMenuItem_Click;
            this.closeObjectToolStripMenuItem.Name = "closeObjectToolStripMenuItem";
            this.closeObjectToolStripMenuItem.Text = "Close object - W";
            this.closeObjectToolStripMenuItem.Click += this.closeObjectToolStripMenuItem_Click;
            this.deleteToolStripMenuItem2.Name = "deleteToolStripMenuItem2";
            this.deleteToolStripMenuItem2.Text = "Delete object - Del";
            this.deleteToolStripMenuItem2.Click += this.deleteToolStripMenuItem2_Click;
            //
            // timer1: refreshes menubox and the active shortcut set
            //
            this.timer1.Enabled = true;
            this.timer1.Interval = 250;
            this.timer1.Tick += this.timer1_Tick;
            //
            // pictureBox1
            //
            this.pictureBox1.Dock = DockStyle.Fill;
            //
            // panel7: edit and geometry buttons
            //
            this.panel7.Controls.AddRange(new Control[] {
            this.Undo_btn, this.Redo_btn, this.cut_btn, this.copy_btn, this.paste_btn, this.DEL_btn,
            this.delall_btn, this.Sel_btn, this.Unsel_btn, this.sel_drill_btn, this.sel_obj_btn,
            this.Fit_obj_btn, this.work_obj_btn, this.work_seg_btn, this.work_pt_btn,
            this.show_toolpthbtn, this.show_dir, this.SeqMillBtn, this.flip_H_btn, this.flip_V_btn,
            this.close_obj_btn, this.sizepos_btn, this.eq_all_sizes_btn, this.btn_select_join,
            this.btn_pts_join, this.JoinObj_Distance, this.crossinf_figs_btn, this.combifgis_1,
            this.intersect_btn, this.intersect_1_btn, this.gen_ofs_btn, this.Pocket_islbtn});
            this.panel7.Dock = DockStyle.Top;
            this.panel7.Height = 56;
            this.Undo_btn.Location = new Point(3, 3);
            this.Undo_btn.Text = "Undo";
            this.Undo_btn.Click += this.Undo_btn_Click;
            this.Redo_btn.Location = new Point(80, 3);
            this.Redo_btn.Text = "Redo";
            this.Redo_btn.Click += this.Redo_btn_Click;
            this.cut_btn.Location = new Point(157, 3);
            this.cut_btn.Text = "Cut";
            this.cut_btn.Click += this.cut_btn_Click;
            this.copy_btn.Location = new Point(234, 3);
            this.copy_btn.Text = "Copy";
            this.copy_btn.Click += this.copy_btn_Click_1;
            this.paste_btn.Location = new Point(311, 3);
            this.paste_btn.Text = "Paste";
            this.paste_btn.Click += this.paste_btn_Click_1;
            this.DEL_btn.Location = new Point(388, 3);
            this.DEL_btn.Text = "Del";
            this.DEL_btn.Click += this.DEL_btn_Click;
            this.delall_btn.Location = new Point(465, 3);
            this.delall_btn.Text = "Del all";
            this.delall_btn.Click += this.delall_btn_Click;
            this.Sel_btn.Location = new Point(542, 3);
            this.Sel_btn.Text = "Select all";
            this.Sel_btn.Click += this.Sel_btn_Click;
            this.Unsel_btn.Location = new Point(619, 3);
            this.Unsel_btn.Text = "Unselect";
            this.Unsel_btn.Click += this.Unsel_btn_Click;
            this.sel_drill_btn.Location = new Point(696, 3);
            this.sel_drill_btn.Text = "Sel drills";
            this.sel_drill_btn.Click += this.sel_drill_btn_Click;
            this.sel_obj_btn.Location = new Point(773, 3);
            this.sel_obj_btn.Text = "Sel profiles";
            this.sel_obj_btn.Click += this.sel_obj_btn_Click;
            this.Fit_obj_btn.Location = new Point(850, 3);
            this.Fit_obj_btn.Text = "Fit";
            this.Fit_obj_btn.Click += this.Fit_obj_btn_Click;
            this.work_obj_btn.Location = new Point(927, 3);
            this.work_obj_btn.Text = "Objects";
            this.work_obj_btn.Click += this.work_obj_btn_Click;
            this.work_seg_btn.Location = new Point(1004, 3);
            this.work_seg_btn.Text = "Segments";
            this.work_seg_btn.Click += this.work_seg_btn_Click;
            this.work_pt_btn.Location = new Point(1081, 3);
            this.work_pt_btn.Text = "Points";
            this.work_pt_btn.Click += this.work_pt_btn_Click;
            this.show_toolpthbtn.Location = new Point(1158, 3);
            this.show_toolpthbtn.Text = "Toolpath";
            this.show_toolpthbtn.Click += this.show_toolpthbtn_Click;
            this.show_dir.Location = new Point(3, 29);
            this.show_dir.Text = "Direction";
            this.show_dir.Click += this.show_dir_Click;
            this.SeqMillBtn.Location = new Point(80, 29);
            this.SeqMillBtn.Text = "Mill order";
            this.SeqMillBtn.Click += this.SeqMillBtn_Click;
            this.flip_H_btn.Location = new Point(157, 29);
            this.flip_H_btn.Text = "Flip H";
            this.flip_H_btn.Click += this.flip_H_btn_Click;
            this.flip_V_btn.Location = new Point(234, 29);
            this.flip_V_btn.Text = "Flip V";
            this.flip_V_btn.Click += this.flip_V_btn_Click;
            this.close_obj_btn.Location = new Point(311, 29);
            this.close_obj_btn.Text = "Close";
            this.close_obj_btn.Click += this.close_obj_btn_Click;
            this.sizepos_btn.Location = new Point(388, 29);
            this.sizepos_btn.Text = "Size/Pos";
            this.sizepos_btn.Click += this.sizepos_btn_Click;
            this.eq_all_sizes_btn.Location = new Point(465, 29);
            this.eq_all_sizes_btn.Text = "All size";
            this.eq_all_sizes_btn.Click += this.eq_all_sizes_btn_Click;
            this.btn_select_join.Location = new Point(542, 29);
            this.btn_select_join.Text = "Join box";
            this.btn_select_join.Click += this.btn_select_join_Click;
            this.btn_pts_join.Location = new Point(619, 29);
            this.btn_pts_join.Text = "Join points";
            this.btn_pts_join.Click += this.btn_pts_join_Click;
            this.JoinObj_Distance.Location = new Point(696, 29);
            this.JoinObj_Distance.Text = "Auto join";
            this.JoinObj_Distance.Click += this.JoinObj_Distance_Click;
            this.crossinf_figs_btn.Location = new Point(773, 29);
            this.crossinf_figs_btn.Text = "Cross pts";
            this.crossinf_figs_btn.Click += this.crossinf_figs_btn_Click;
            this.combifgis_1.Location = new Point(850, 29);
            this.combifgis_1.Text = "Join two";
            this.combifgis_1.Click += this.combifgis_1_Click;
            this.intersect_btn.Location = new Point(927, 29);
            this.intersect_btn.Text = "Fix int.";
            this.intersect_btn.Click += this.intersect_btn_Click;
            this.intersect_1_btn.Location = new Point(1004, 29);
            this.intersect_1_btn.Text = "Fix ext.";
            this.intersect_1_btn.Click += this.intersect_1_btn_Click;
            this.gen_ofs_btn.Location = new Point(1081, 29);
            this.gen_ofs_btn.Text = "Offset";
            this.gen_ofs_btn.Click += this.gen_ofs_btn_Click;
            this.Pocket_islbtn.Location = new Point(1158, 29);
            this.Pocket_islbtn.Text = "Pocket";
            this.Pocket_islbtn.Click += this.Pocket_islbtn_Click;
            //
            // panel4: status line
            //
            this.panel4.Controls.Add(this.status_lbl);
            this.panel4.Dock = DockStyle.Bottom;
            this.panel4.Height = 24;
            this.status_lbl.Dock = DockStyle.Fill;
            this.status_lbl.Text = "Status :";
            this.status_lbl.TextAlign = ContentAlignment.MiddleLeft;
            //
            // panel1: object info, jump to object, shortcut list
            //
            this.panel1.Controls.AddRange(new Control[] {
            this.label1, this.fig_count_lbl, this.label2, this.hoverFig_lbl, this.label20,
            this.pts_count_lbl, this.label24, this.closelbl, this.label22, this.min_max_pts_lbl,
            this.label26, this.label16, this.label17, this.label18, this.LSpt_xlbl, this.LSpt_ylbl,
            this.label21, this.MSpt_xlbl, this.MSpt_ylbl, this.label19, this.Hpt_xlbl, this.Hpt_ylbl,
            this.label23, this.obj_num_box, this.jump_to_obj_btn, this.label8, this.menubox,
            this.label7, this.label15});
            this.panel1.Dock = DockStyle.Left;
            this.panel1.Width = 210;
            this.label1.Location = new Point(4, 6);
            this.label1.Size = new Size(84, 18);
            this.label1.Text = "Objects";
            this.fig_count_lbl.Location = new Point(90, 6);
            this.fig_count_lbl.Size = new Size(114, 18);
            this.fig_count_lbl.Text = "0";
            this.label2.Location = new Point(4, 26);
            this.label2.Size = new Size(84, 18);
            this.label2.Text = "Hover obj / pt";
            this.hoverFig_lbl.Location = new Point(90, 26);
            this.hoverFig_lbl.Size = new Size(114, 18);
            this.hoverFig_lbl.Text = "-";
            this.label20.Location = new Point(4, 46);
            this.label20.Size = new Size(84, 18);
            this.label20.Text = "Points";
            this.pts_count_lbl.Location = new Point(90, 46);
            this.pts_count_lbl.Size = new Size(114, 18);
            this.pts_count_lbl.Text = "-";
            this.label24.Location = new Point(4, 66);
            this.label24.Size = new Size(84, 18);
            this.label24.Text = "Closed";
            this.closelbl.Location = new Point(90, 66);
            this.closelbl.Size = new Size(114, 18);
            this.closelbl.Text = "-";
            this.label22.Location = new Point(4, 86);
            this.label22.Size = new Size(200, 18);
            this.label22.Text = "Fewest | most points";
            this.min_max_pts_lbl.Location = new Point(4, 104);
            this.min_max_pts_lbl.Size = new Size(200, 18);
            this.min_max_pts_lbl.Text = "....";
            this.label26.Location = new Point(4, 130);
            this.label26.Size = new Size(64, 18);
            this.label26.Text = "Point mm";
            this.label16.Location = new Point(70, 130);
            this.label16.Size = new Size(66, 18);
            this.label16.Text = "X";
            this.label17.Location = new Point(138, 130);
            this.label17.Size = new Size(66, 18);
            this.label17.Text = "Y";
            this.label18.Location = new Point(4, 150);
            this.label18.Size = new Size(64, 18);
            this.label18.Text = "First";
            this.LSpt_xlbl.Location = new Point(70, 150);
            this.LSpt_xlbl.Size = new Size(66, 18);
            this.LSpt_xlbl.Text = "-";
            this.LSpt_ylbl.Location = new Point(138, 150);
            this.LSpt_ylbl.Size = new Size(66, 18);
            this.LSpt_ylbl.Text = "-";
            this.label21.Location = new Point(4, 170);
            this.label21.Size = new Size(64, 18);
            this.label21.Text = "Last";
            this.MSpt_xlbl.Location = new Point(70, 170);
            this.MSpt_xlbl.Size = new Size(66, 18);
            this.MSpt_xlbl.Text = "-";
            this.MSpt_ylbl.Location = new Point(138, 170);
            this.MSpt_ylbl.Size = new Size(66, 18);
            this.MSpt_ylbl.Text = "-";
            this.label19.Location = new Point(4, 190);
            this.label19.Size = new Size(64, 18);
            this.label19.Text = "Hover";
            this.Hpt_xlbl.Location = new Point(70, 190);
            this.Hpt_xlbl.Size = new Size(66, 18);
            this.Hpt_xlbl.Text = "-";
            this.Hpt_ylbl.Location = new Point(138, 190);
            this.Hpt_ylbl.Size = new Size(66, 18);
            this.Hpt_ylbl.Text = "-";
            this.label23.Location = new Point(4, 220);
            this.label23.Size = new Size(64, 18);
            this.label23.Text = "Object #";
            this.obj_num_box.DropDownStyle = ComboBoxStyle.DropDownList;
            this.obj_num_box.Location = new Point(70, 216);
            this.obj_num_box.Width = 70;
            this.jump_to_obj_btn.Location = new Point(146, 215);
            this.jump_to_obj_btn.Size = new Size(58, 23);
            this.jump_to_obj_btn.Text = "Go to";
            this.jump_to_obj_btn.Click += this.jump_to_obj_btn_Click;
            this.label8.Location = new Point(4, 248);
            this.label8.Size = new Size(200, 18);
            this.label8.Text = "Keys (menu of hovered / selected)";
            this.menubox.Location = new Point(4, 268);
            this.menubox.Size = new Size(200, 290);
            this.label7.Location = new Point(4, 566);
            this.label7.Size = new Size(200, 18);
            this.label7.Text = "Wheel: zoom, right drag: pan";
            this.label15.Location = new Point(4, 586);
            this.label15.Size = new Size(200, 18);
            this.label15.Text = "Left click / drag: select";
            //
            // panel2: tool parameters, origin and pivots, rotation
            //
            this.panel2.Controls.AddRange(new Control[] { this.panel3, this.groupBox1, this.panel6 });
            this.panel2.Dock = DockStyle.Right;
            this.panel2.Width = 212;
            //
            // panel3: tool of the hovered object; Set acts on the selection
            //
            this.panel3.Controls.AddRange(new Control[] {
            this.label13, this.label9, this.toolD_lbl, this.label3, this.tooldbtn, this.label10,
            this.toolF_lbl, this.label4, this.toolfbtn, this.label11, this.toolDpth_lbl, this.label5,
            this.tooldepthbtn, this.label12, this.toolP_lbl, this.label6, this.toolpassbtn,
            this.label14, this.toolComp_lbl, this.toolcompbtn});
            this.panel3.Location = new Point(4, 4);
            this.panel3.Size = new Size(204, 152);
            this.label13.Location = new Point(0, 4);
            this.label13.Size = new Size(204, 18);
            this.label13.Text = "Tool (hovered object)";
            this.label9.Location = new Point(0, 28);
            this.label9.Size = new Size(46, 18);
            this.label9.Text = "Tool D";
            this.toolD_lbl.Location = new Point(46, 28);
            this.toolD_lbl.Size = new Size(50, 18);
            this.toolD_lbl.Text = "-";
            this.label3.Location = new Point(96, 28);
            this.label3.Size = new Size(54, 18);
            this.label3.Text = "mm";
            this.tooldbtn.Location = new Point(152, 24);
            this.tooldbtn.Size = new Size(52, 23);
            this.tooldbtn.Text = "Set";
            this.tooldbtn.Click += this.tooldbtn_Click;
            this.label10.Location = new Point(0, 54);
            this.label10.Size = new Size(46, 18);
            this.label10.Text = "Feed";
            this.toolF_lbl.Location = new Point(46, 54);
            this.toolF_lbl.Size = new Size(50, 18);
            this.toolF_lbl.Text = "-";
            this.label4.Location = new Point(96, 54);
            this.label4.Size = new Size(54, 18);
            this.label4.Text = "mm/min";
            this.toolfbtn.Location = new Point(152, 50);
            this.toolfbtn.Size = new Size(52, 23);
            this.toolfbtn.Text = "Set";
            this.toolfbtn.Click += this.toolfbtn_Click;
            this.label11.Location = new Point(0, 80);
            this.label11.Size = new Size(46, 18);
            this.label11.Text = "Depth";
            this.toolDpth_lbl.Location = new Point(46, 80);
            this.toolDpth_lbl.Size = new Size(50, 18);
            this.toolDpth_lbl.Text = "-";
            this.label5.Location = new Point(96, 80);
            this.label5.Size = new Size(54, 18);
            this.label5.Text = "mm";
            this.tooldepthbtn.Location = new Point(152, 76);
            this.tooldepthbtn.Size = new Size(52, 23);
            this.tooldepthbtn.Text = "Set";
            this.tooldepthbtn.Click += this.tooldepthbtn_Click;
            this.label12.Location = new Point(0, 106);
            this.label12.Size = new Size(46, 18);
            this.label12.Text = "Pass";
            this.toolP_lbl.Location = new Point(46, 106);
            this.toolP_lbl.Size = new Size(50, 18);
            this.toolP_lbl.Text = "-";
            this.label6.Location = new Point(96, 106);
            this.label6.Size = new Size(54, 18);
            this.label6.Text = "mm";
            this.toolpassbtn.Location = new Point(152, 102);
            this.toolpassbtn.Size = new Size(52, 23);
            this.toolpassbtn.Text = "Set";
            this.toolpassbtn.Click += this.toolpassbtn_Click;
            this.label14.Location = new Point(0, 132);
            this.label14.Size = new Size(46, 18);
            this.label14.Text = "Comp";
            this.toolComp_lbl.Location = new Point(46, 132);
            this.toolComp_lbl.Size = new Size(104, 18);
            this.toolComp_lbl.Text = "-";
            this.toolcompbtn.Location = new Point(152, 128);
            this.toolcompbtn.Size = new Size(52, 23);
            this.toolcompbtn.Text = "Set";
            this.toolcompbtn.Click += this.button4_Click;
            //
            // groupBox1: origin and pivots
            //
            this.groupBox1.Controls.AddRange(new Control[] {
            this.label25, this.set_origin_pos_btn, this.label27, this.set_pivot_pos_btn,
            this.click_pivotA, this.show_pivotA_box, this.label28, this.set_pivotB_pos_btn,
            this.click_pivotB, this.show_pivotB_box, this.label32});
            this.groupBox1.Location = new Point(4, 162);
            this.groupBox1.Size = new Size(204, 124);
            this.groupBox1.Text = "Origin / pivots";
            this.label25.Location = new Point(6, 22);
            this.label25.Size = new Size(50, 18);
            this.label25.Text = "Origin";
            this.set_origin_pos_btn.Location = new Point(56, 18);
            this.set_origin_pos_btn.Size = new Size(44, 23);
            this.set_origin_pos_btn.Text = "Set";
            this.set_origin_pos_btn.Click += this.set_origin_pos_btn_Click;
            this.label27.Location = new Point(6, 50);
            this.label27.Size = new Size(50, 18);
            this.label27.Text = "Pivot A";
            this.set_pivot_pos_btn.Location = new Point(56, 46);
            this.set_pivot_pos_btn.Size = new Size(44, 23);
            this.set_pivot_pos_btn.Text = "Set";
            this.set_pivot_pos_btn.Click += this.set_pivot_pos_btn_Click;
            this.click_pivotA.Location = new Point(104, 48);
            this.click_pivotA.Size = new Size(50, 20);
            this.click_pivotA.Text = "Click";
            this.show_pivotA_box.Location = new Point(154, 48);
            this.show_pivotA_box.Size = new Size(48, 20);
            this.show_pivotA_box.Text = "Hide";
            this.show_pivotA_box.CheckedChanged += this.show_pivotA_box_CheckedChanged;
            this.label28.Location = new Point(6, 78);
            this.label28.Size = new Size(50, 18);
            this.label28.Text = "Pivot B";
            this.set_pivotB_pos_btn.Location = new Point(56, 74);
            this.set_pivotB_pos_btn.Size = new Size(44, 23);
            this.set_pivotB_pos_btn.Text = "Set";
            this.set_pivotB_pos_btn.Click += this.set_pivotB_pos_btn_Click;
            this.click_pivotB.Location = new Point(104, 76);
            this.click_pivotB.Size = new Size(50, 20);
            this.click_pivotB.Text = "Click";
            this.show_pivotB_box.Location = new Point(154, 76);
            this.show_pivotB_box.Size = new Size(48, 20);
            this.show_pivotB_box.Text = "Hide";
            this.show_pivotB_box.CheckedChanged += this.show_pivotB_box_CheckedChanged;
            this.label32.Location = new Point(6, 102);
            this.label32.Size = new Size(194, 18);
            this.label32.Text = "Click: place pivot with left mouse";
            //
            // panel6: rotate the selection about pivot A
            //
            this.panel6.Controls.AddRange(new Control[] {
            this.label29, this.angle_numUpDn, this.label30, this.CCW_btn, this.CW_btn, this.label31});
            this.panel6.Location = new Point(4, 292);
            this.panel6.Size = new Size(204, 78);
            this.label29.Location = new Point(0, 6);
            this.label29.Size = new Size(46, 18);
            this.label29.Text = "Rotate";
            this.angle_numUpDn.Location = new Point(48, 3);
            this.angle_numUpDn.Maximum = 360;
            this.angle_numUpDn.Size = new Size(60, 20);
            this.angle_numUpDn.Value = 90;
            this.label30.Location = new Point(112, 6);
            this.label30.Size = new Size(40, 18);
            this.label30.Text = "deg";
            this.CCW_btn.Location = new Point(0, 30);
            this.CCW_btn.Size = new Size(98, 23);
            this.CCW_btn.Text = "CCW";
            this.CCW_btn.Click += this.CCW_btn_Click;
            this.CW_btn.Location = new Point(104, 30);
            this.CW_btn.Size = new Size(98, 23);
            this.CW_btn.Text = "CW";
            this.CW_btn.Click += this.CW_btn_Click;
            this.label31.Location = new Point(0, 58);
            this.label31.Size = new Size(204, 18);
            this.label31.Text = "Selection, about pivot A";
            //
            // Form1
            //
            this.ClientSize = new Size(1264, 761);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel7);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.Points_menu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel7.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.angle_numUpDn)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

namespace FFXIV_ACT_Plugin
{
    partial class OverlaySettingsPropertyPage
    {
        private System.ComponentModel.IContainer components = null;
        private global::System.Windows.Forms.TabControl tabControl1;
        private global::System.Windows.Forms.TabPage tabPage1;
        public global::System.Windows.Forms.CheckBox chkEnableOverlay;
        public global::System.Windows.Forms.CheckBox chkTargetHideHP;
        public global::System.Windows.Forms.CheckBox chkTargetHideName;
        private global::System.Windows.Forms.Button cmdTargetApply;
        private global::System.Windows.Forms.DataGridView dgvTarget;
        public global::System.Windows.Forms.CheckBox chkTargetHide;
        public global::System.Windows.Forms.TextBox txtTargetLocationY;
        private global::System.Windows.Forms.Label label1;
        public global::System.Windows.Forms.TextBox txtTargetLocationX;
        private global::System.Windows.Forms.TabPage tabPage2;
        public global::System.Windows.Forms.TextBox txtTargetFont;
        private System.Windows.Forms.Button cmdTargetChangeFont;
        public System.Windows.Forms.CheckBox chkFocusTargetHide;
        public System.Windows.Forms.TextBox txtFocusTargetLocationY;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox txtFocusTargetLocationX;
        public System.Windows.Forms.TextBox txtFocusTargetFont;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewButtonColumn Column4;
        public System.Windows.Forms.TextBox txtTargetColors;
        public System.Windows.Forms.TextBox txtFocusTargetColors;
        private System.Windows.Forms.Button cmdTargetResetColors;
        private System.Windows.Forms.Button cmdFocusTargetApply;
        private System.Windows.Forms.Button cmdFocusTargetResetColors;
        private System.Windows.Forms.DataGridView dgvFocusTarget;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewButtonColumn dataGridViewButtonColumn1;
        private System.Windows.Forms.Button cmdFocusTargetChangeFont;
        public System.Windows.Forms.CheckBox chkFocusTargetHideHP;
        public System.Windows.Forms.CheckBox chkFocusTargetHideName;
        public System.Windows.Forms.TextBox txtTargetLocationH;
        public System.Windows.Forms.TextBox txtTargetLocationW;
        public System.Windows.Forms.TextBox txtFocusTargetLocationH;
        public System.Windows.Forms.TextBox txtFocusTargetLocationW;
        public System.Windows.Forms.CheckBox chkTargetClickThrough;
        public System.Windows.Forms.CheckBox chkFocusTargetClickThrough;
        private System.Windows.Forms.TabPage tabPage3;
        public System.Windows.Forms.CheckBox chkHoverTargetClickThrough;
        public System.Windows.Forms.TextBox txtHoverTargetLocationH;
        public System.Windows.Forms.TextBox txtHoverTargetLocationW;
        private System.Windows.Forms.Button cmdHoverTargetApply;
        private System.Windows.Forms.Button cmdHoverTargetResetColors;
        private System.Windows.Forms.DataGridView dgvHoverTarget;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewButtonColumn dataGridViewButtonColumn2;
        private System.Windows.Forms.Button cmdHoverTargetChangeFont;
        public System.Windows.Forms.CheckBox chkHoverTargetHideHP;
        public System.Windows.Forms.CheckBox chkHoverTargetHideName;
        public System.Windows.Forms.TextBox txtHoverTargetLocationY;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.CheckBox chkHoverTargetHide;
        public System.Windows.Forms.TextBox txtHoverTargetLocationX;
        public System.Windows.Forms.TextBox txtHoverTargetColors;
        public System.Windows.Forms.TextBox txtHoverTargetFont;
        private System.Windows.Forms.TabPage tabPage4;
        public System.Windows.Forms.CheckBox TargetOfTargetClickthrough;
        public System.Windows.Forms.TextBox TargetOfTargetLocationH;
        public System.Windows.Forms.TextBox TargetOfTargetLocationW;
        private System.Windows.Forms.Button cmdTargetOfTargetApply;
        private System.Windows.Forms.Button cmdTargetOfTargetResetColors;
        private System.Windows.Forms.DataGridView dgvTargetOfTarget;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
        private System.Windows.Forms.DataGridViewButtonColumn dataGridViewButtonColumn3;
        private System.Windows.Forms.Button cmdTargetOfTargetChangeFont;
        public System.Windows.Forms.CheckBox TargetOfTargetHideHP;
        public System.Windows.Forms.CheckBox TargetOfTargetHideName;
        public System.Windows.Forms.TextBox TargetOfTargetLocationY;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.CheckBox chkTargetOfTargetHideOverlay;
        public System.Windows.Forms.TextBox TargetOfTargetLocationX;
        public System.Windows.Forms.TextBox txtTargetOfTargetColors;
        public System.Windows.Forms.TextBox txtTargetOfTargetFont;
        public System.Windows.Forms.CheckBox chkTargetSolidBackground;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.NumericUpDown nudTargetOpacity;
        public System.Windows.Forms.CheckBox chkFocusTargetSolidBackground;
        private System.Windows.Forms.Label label6;
        public System.Windows.Forms.NumericUpDown nudFocusTargetOpacity;
        public System.Windows.Forms.CheckBox chkHoverTargetSolidBackground;
        private System.Windows.Forms.Label label7;
        public System.Windows.Forms.NumericUpDown nudHoverTargetOpacity;
        public System.Windows.Forms.CheckBox chkTargetOfTargetSolidBackground;
        private System.Windows.Forms.Label label8;
        public System.Windows.Forms.NumericUpDown nudTargetOfTargetOpacity;
        public System.Windows.Forms.CheckBox chkAlternateOverlayHide;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            this.chkEnableOverlay = new System.Windows.Forms.CheckBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.chkTargetSolidBackground = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.nudTargetOpacity = new System.Windows.Forms.NumericUpDown();
            this.chkTargetClickThrough = new System.Windows.Forms.CheckBox();
            this.txtTargetLocationH = new System.Windows.Forms.TextBox();
            this.txtTargetLocationW = new System.Windows.Forms.TextBox();
            this.cmdTargetResetColors = new System.Windows.Forms.Button();
            this.txtTargetColors = new System.Windows.Forms.TextBox();
            this.txtTargetFont = new System.Windows.Forms.TextBox();
            this.cmdTargetChangeFont = new System.Windows.Forms.Button();
            this.chkTargetHideHP = new System.Windows.Forms.CheckBox();
            this.chkTargetHideName = new System.Windows.Forms.CheckBox();
            this.cmdTargetApply = new System.Windows.Forms.Button();
            this.dgvTarget = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.chkTargetHide = new System.Windows.Forms.CheckBox();
            this.txtTargetLocationY = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtTargetLocationX = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.chkFocusTargetSolidBackground = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.nudFocusTargetOpacity = new System.Windows.Forms.NumericUpDown();
            this.chkFocusTargetClickThrough = new System.Windows.Forms.CheckBox();
            this.txtFocusTargetLocationH = new System.Windows.Forms.TextBox();
            this.txtFocusTargetLocationW = new System.Windows.Forms.TextBox();
            this.cmdFocusTargetApply = new System.Windows.Forms.Button();
            this.cmdFocusTargetResetColors = new System.Windows.Forms.Button();
            this.dgvFocusTarget = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewButtonColumn1 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.cmdFocusTargetChangeFont = new System.Windows.Forms.Button();
            this.chkFocusTargetHideHP = new System.Windows.Forms.CheckBox();
            this.chkFocusTargetHideName = new System.Windows.Forms.CheckBox();
            this.txtFocusTargetLocationY = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.chkFocusTargetHide = new System.Windows.Forms.CheckBox();
            this.txtFocusTargetLocationX = new System.Windows.Forms.TextBox();
            this.txtFocusTargetColors = new System.Windows.Forms.TextBox();
            this.txtFocusTargetFont = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.chkHoverTargetSolidBackground = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.nudHoverTargetOpacity = new System.Windows.Forms.NumericUpDown();
            this.chkHoverTargetClickThrough = new System.Windows.Forms.CheckBox();
            this.txtHoverTargetLocationH = new System.Windows.Forms.TextBox();
            this.txtHoverTargetLocationW = new System.Windows.Forms.TextBox();
            this.cmdHoverTargetApply = new System.Windows.Forms.Button();
            this.cmdHoverTargetResetColors = new System.Windows.Forms.Button();
            this.dgvHoverTarget = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewButtonColumn2 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.cmdHoverTargetChangeFont = new System.Windows.Forms.Button();
            this.chkHoverTargetHideHP = new System.Windows.Forms.CheckBox();
            this.chkHoverTargetHideName = new System.Windows.Forms.CheckBox();
            this.txtHoverTargetLocationY = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.chkHoverTargetHide = new System.Windows.Forms.CheckBox();
            this.txtHoverTargetLocationX = new System.Windows.Forms.TextBox();
            this.txtHoverTargetColors = new System.Windows.Forms.TextBox();
            this.txtHoverTargetFont = new System.Windows.Forms.TextBox();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.chkTargetOfTargetSolidBackground = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.nudTargetOfTargetOpacity = new System.Windows.Forms.NumericUpDown();
            this.TargetOfTargetClickthrough = new System.Windows.Forms.CheckBox();
            this.TargetOfTargetLocationH = new System.Windows.Forms.TextBox();
            this.TargetOfTargetLocationW = new System.Windows.Forms.TextBox();
            this.cmdTargetOfTargetApply = new System.Windows.Forms.Button();
            this.cmdTargetOfTargetResetColors = new System.Windows.Forms.Button();
            this.dgvTargetOfTarget = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewButtonColumn3 = new System.Windows.Forms.DataGridViewButtonColumn();
            this.cmdTargetOfTargetChangeFont = new System.Windows.Forms.Button();
            this.TargetOfTargetHideHP = new System.Windows.Forms.CheckBox();
            this.TargetOfTargetHideName = new System.Windows.Forms.CheckBox();
            this.TargetOfTargetLocationY = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkTargetOfTargetHideOverlay = new System.Windows.Forms.CheckBox();
            this.TargetOfTargetLocationX = new System.Windows.Forms.TextBox();
            this.txtTargetOfTargetColors = new System.Windows.Forms.TextBox();
            this.txtTargetOfTargetFont = new System.Windows.Forms.TextBox();
            this.chkAlternateOverlayHide = new System.Windows.Forms.CheckBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTargetOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTarget)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudFocusTargetOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFocusTarget)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudHoverTargetOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvHoverTarget)).BeginInit();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTargetOfTargetOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTargetOfTarget)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnableOverlay
            // 
            this.chkEnableOverlay.AutoSize = true;
            this.chkEnableOverlay.Location = new System.Drawing.Point(267, 368);
            this.chkEnableOverlay.Name = "chkEnableOverlay";
            this.chkEnableOverlay.Size = new System.Drawing.Size(98, 17);
            this.chkEnableOverlay.TabIndex = 0;
            this.chkEnableOverlay.TabStop = false;
            this.chkEnableOverlay.Text = "Enable Overlay";
            this.chkEnableOverlay.UseVisualStyleBackColor = true;
            this.chkEnableOverlay.Visible = false;
            this.chkEnableOverlay.CheckedChanged += new System.EventHandler(this.chkEnableOverlay_CheckedChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Location = new System.Drawing.Point(7, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(382, 349);
            this.tabControl1.TabIndex = 39;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.chkTargetSolidBackground);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.nudTargetOpacity);
            this.tabPage1.Controls.Add(this.chkTargetClickThrough);
            this.tabPage1.Controls.Add(this.txtTargetLocationH);
            this.tabPage1.Controls.Add(this.txtTargetLocationW);
            this.tabPage1.Controls.Add(this.cmdTargetResetColors);
            this.tabPage1.Controls.Add(this.txtTargetColors);
            this.tabPage1.Controls.Add(this.txtTargetFont);
            this.tabPage1.Controls.Add(this.cmdTargetChangeFont);
            this.tabPage1.Controls.Add(this.chkTargetHideHP);
            this.tabPage1.Controls.Add(this.chkTargetHideName);
            this.tabPage1.Controls.Add(this.cmdTargetApply);
            this.tabPage1.Controls.Add(this.dgvTarget);
            this.tabPage1.Controls.Add(this.chkTargetHide);
            this.tabPage1.Controls.Add(this.txtTargetLocationY);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.txtTargetLocationX);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(374, 323);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Target";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // chkTargetSolidBackground
            // 
            this.chkTargetSolidBackground.AutoSize = true;
            this.chkTargetSolidBackground.Location = new System.Drawing.Point(208, 103);
            this.chkTargetSolidBackground.Name = "chkTargetSolidBackground";
            this.chkTargetSolidBackground.Size = new System.Drawing.Size(117, 17);
            this.chkTargetSolidBackground.TabIndex = 49;
            this.chkTargetSolidBackground.Text = "Use Solid Color Bar";
            this.chkTargetSolidBackground.UseVisualStyleBackColor = true;
            this.chkTargetSolidBackground.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(19, 102);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(43, 13);
            this.label5.TabIndex = 48;
            this.label5.Text = "Opacity";
            // 
            // nudTargetOpacity
            // 
            this.nudTargetOpacity.Location = new System.Drawing.Point(109, 100);
            this.nudTargetOpacity.Name = "nudTargetOpacity";
            this.nudTargetOpacity.Size = new System.Drawing.Size(79, 20);
            this.nudTargetOpacity.TabIndex = 47;
            this.nudTargetOpacity.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudTargetOpacity.ValueChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // chkTargetClickThrough
            // 
            this.chkTargetClickThrough.AutoSize = true;
            this.chkTargetClickThrough.Location = new System.Drawing.Point(119, 14);
            this.chkTargetClickThrough.Name = "chkTargetClickThrough";
            this.chkTargetClickThrough.Size = new System.Drawing.Size(85, 17);
            this.chkTargetClickThrough.TabIndex = 43;
            this.chkTargetClickThrough.Text = "Clickthrough";
            this.chkTargetClickThrough.UseVisualStyleBackColor = true;
            this.chkTargetClickThrough.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtTargetLocationH
            // 
            this.txtTargetLocationH.Location = new System.Drawing.Point(261, 66);
            this.txtTargetLocationH.Name = "txtTargetLocationH";
            this.txtTargetLocationH.Size = new System.Drawing.Size(43, 20);
            this.txtTargetLocationH.TabIndex = 8;
            this.txtTargetLocationH.Leave += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtTargetLocationW
            // 
            this.txtTargetLocationW.Location = new System.Drawing.Point(210, 66);
            this.txtTargetLocationW.Name = "txtTargetLocationW";
            this.txtTargetLocationW.Size = new System.Drawing.Size(43, 20);
            this.txtTargetLocationW.TabIndex = 7;
            this.txtTargetLocationW.Leave += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // cmdTargetResetColors
            // 
            this.cmdTargetResetColors.Location = new System.Drawing.Point(16, 287);
            this.cmdTargetResetColors.Name = "cmdTargetResetColors";
            this.cmdTargetResetColors.Size = new System.Drawing.Size(125, 23);
            this.cmdTargetResetColors.TabIndex = 10;
            this.cmdTargetResetColors.Text = "Reset Colors";
            this.cmdTargetResetColors.UseVisualStyleBackColor = true;
            this.cmdTargetResetColors.Click += new System.EventHandler(this.cmdResetColors_Click);
            // 
            // txtTargetColors
            // 
            this.txtTargetColors.Location = new System.Drawing.Point(160, 290);
            this.txtTargetColors.Name = "txtTargetColors";
            this.txtTargetColors.Size = new System.Drawing.Size(58, 20);
            this.txtTargetColors.TabIndex = 0;
            this.txtTargetColors.TabStop = false;
            this.txtTargetColors.Visible = false;
            // 
            // txtTargetFont
            // 
            this.txtTargetFont.Location = new System.Drawing.Point(22, 37);
            this.txtTargetFont.Name = "txtTargetFont";
            this.txtTargetFont.ReadOnly = true;
            this.txtTargetFont.Size = new System.Drawing.Size(166, 20);
            this.txtTargetFont.TabIndex = 0;
            this.txtTargetFont.TabStop = false;
            // 
            // cmdTargetChangeFont
            // 
            this.cmdTargetChangeFont.Location = new System.Drawing.Point(233, 37);
            this.cmdTargetChangeFont.Name = "cmdTargetChangeFont";
            this.cmdTargetChangeFont.Size = new System.Drawing.Size(125, 23);
            this.cmdTargetChangeFont.TabIndex = 4;
            this.cmdTargetChangeFont.Text = "Change Font";
            this.cmdTargetChangeFont.UseVisualStyleBackColor = true;
            this.cmdTargetChangeFont.Click += new System.EventHandler(this.cmdChangeFont_Click);
            // 
            // chkTargetHideHP
            // 
            this.chkTargetHideHP.AutoSize = true;
            this.chkTargetHideHP.Location = new System.Drawing.Point(293, 14);
            this.chkTargetHideHP.Name = "chkTargetHideHP";
            this.chkTargetHideHP.Size = new System.Drawing.Size(66, 17);
            this.chkTargetHideHP.TabIndex = 3;
            this.chkTargetHideHP.Text = "Hide HP";
            this.chkTargetHideHP.UseVisualStyleBackColor = true;
            this.chkTargetHideHP.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // chkTargetHideName
            // 
            this.chkTargetHideName.AutoSize = true;
            this.chkTargetHideName.Location = new System.Drawing.Point(208, 14);
            this.chkTargetHideName.Name = "chkTargetHideName";
            this.chkTargetHideName.Size = new System.Drawing.Size(79, 17);
            this.chkTargetHideName.TabIndex = 2;
            this.chkTargetHideName.Text = "Hide Name";
            this.chkTargetHideName.UseVisualStyleBackColor = true;
            this.chkTargetHideName.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // cmdTargetApply
            // 
            this.cmdTargetApply.Location = new System.Drawing.Point(233, 287);
            this.cmdTargetApply.Name = "cmdTargetApply";
            this.cmdTargetApply.Size = new System.Drawing.Size(125, 23);
            this.cmdTargetApply.TabIndex = 11;
            this.cmdTargetApply.Text = "Apply Colors";
            this.cmdTargetApply.UseVisualStyleBackColor = true;
            this.cmdTargetApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // dgvTarget
            // 
            this.dgvTarget.AllowUserToResizeRows = false;
            this.dgvTarget.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTarget.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            this.dgvTarget.Location = new System.Drawing.Point(16, 126);
            this.dgvTarget.Name = "dgvTarget";
            this.dgvTarget.Size = new System.Drawing.Size(343, 150);
            this.dgvTarget.TabIndex = 9;
            this.dgvTarget.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvColors_CellContentClick);
            // 
            // Column1
            // 
            this.Column1.DataPropertyName = "StartHP";
            dataGridViewCellStyle1.Format = "N0";
            dataGridViewCellStyle1.NullValue = "0";
            this.Column1.DefaultCellStyle = dataGridViewCellStyle1;
            this.Column1.FillWeight = 50F;
            this.Column1.HeaderText = "StartHP";
            this.Column1.Name = "Column1";
            this.Column1.Width = 50;
            // 
            // Column2
            // 
            this.Column2.DataPropertyName = "EndHP";
            dataGridViewCellStyle2.Format = "N0";
            dataGridViewCellStyle2.NullValue = "0";
            this.Column2.DefaultCellStyle = dataGridViewCellStyle2;
            this.Column2.FillWeight = 50F;
            this.Column2.HeaderText = "EndHP";
            this.Column2.Name = "Column2";
            this.Column2.Width = 50;
            // 
            // Column3
            // 
            this.Column3.DataPropertyName = "Color";
            this.Column3.HeaderText = "Color";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Column4
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.NullValue = "Edit Color";
            this.Column4.DefaultCellStyle = dataGridViewCellStyle3;
            this.Column4.HeaderText = "";
            this.Column4.Name = "Column4";
            this.Column4.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column4.Width = 80;
            // 
            // chkTargetHide
            // 
            this.chkTargetHide.AutoSize = true;
            this.chkTargetHide.Location = new System.Drawing.Point(22, 14);
            this.chkTargetHide.Name = "chkTargetHide";
            this.chkTargetHide.Size = new System.Drawing.Size(87, 17);
            this.chkTargetHide.TabIndex = 1;
            this.chkTargetHide.Text = "Hide Overlay";
            this.chkTargetHide.UseVisualStyleBackColor = true;
            this.chkTargetHide.CheckedChanged += new System.EventHandler(this.chkTargetHide_CheckedChanged);
            // 
            // txtTargetLocationY
            // 
            this.txtTargetLocationY.Location = new System.Drawing.Point(161, 66);
            this.txtTargetLocationY.Name = "txtTargetLocationY";
            this.txtTargetLocationY.Size = new System.Drawing.Size(43, 20);
            this.txtTargetLocationY.TabIndex = 6;
            this.txtTargetLocationY.TextChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 69);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 13);
            this.label1.TabIndex = 42;
            this.label1.Text = "Screen Position:";
            // 
            // txtTargetLocationX
            // 
            this.txtTargetLocationX.Location = new System.Drawing.Point(109, 66);
            this.txtTargetLocationX.Name = "txtTargetLocationX";
            this.txtTargetLocationX.Size = new System.Drawing.Size(43, 20);
            this.txtTargetLocationX.TabIndex = 5;
            this.txtTargetLocationX.TextChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.chkFocusTargetSolidBackground);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.nudFocusTargetOpacity);
            this.tabPage2.Controls.Add(this.chkFocusTargetClickThrough);
            this.tabPage2.Controls.Add(this.txtFocusTargetLocationH);
            this.tabPage2.Controls.Add(this.txtFocusTargetLocationW);
            this.tabPage2.Controls.Add(this.cmdFocusTargetApply);
            this.tabPage2.Controls.Add(this.cmdFocusTargetResetColors);
            this.tabPage2.Controls.Add(this.dgvFocusTarget);
            this.tabPage2.Controls.Add(this.cmdFocusTargetChangeFont);
            this.tabPage2.Controls.Add(this.chkFocusTargetHideHP);
            this.tabPage2.Controls.Add(this.chkFocusTargetHideName);
            this.tabPage2.Controls.Add(this.txtFocusTargetLocationY);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Controls.Add(this.chkFocusTargetHide);
            this.tabPage2.Controls.Add(this.txtFocusTargetLocationX);
            this.tabPage2.Controls.Add(this.txtFocusTargetColors);
            this.tabPage2.Controls.Add(this.txtFocusTargetFont);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(374, 323);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Focus Target";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // chkFocusTargetSolidBackground
            // 
            this.chkFocusTargetSolidBackground.AutoSize = true;
            this.chkFocusTargetSolidBackground.Location = new System.Drawing.Point(208, 103);
            this.chkFocusTargetSolidBackground.Name = "chkFocusTargetSolidBackground";
            this.chkFocusTargetSolidBackground.Size = new System.Drawing.Size(117, 17);
            this.chkFocusTargetSolidBackground.TabIndex = 51;
            this.chkFocusTargetSolidBackground.Text = "Use Solid Color Bar";
            this.chkFocusTargetSolidBackground.UseVisualStyleBackColor = true;
            this.chkFocusTargetSolidBackground.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(19, 102);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(43, 13);
            this.label6.TabIndex = 50;
            this.label6.Text = "Opacity";
            // 
            // nudFocusTargetOpacity
            // 
            this.nudFocusTargetOpacity.Location = new System.Drawing.Point(109, 100);
            this.nudFocusTargetOpacity.Name = "nudFocusTargetOpacity";
            this.nudFocusTargetOpacity.Size = new System.Drawing.Size(79, 20);
            this.nudFocusTargetOpacity.TabIndex = 49;
            this.nudFocusTargetOpacity.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudFocusTargetOpacity.ValueChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // chkFocusTargetClickThrough
            // 
            this.chkFocusTargetClickThrough.AutoSize = true;
            this.chkFocusTargetClickThrough.Location = new System.Drawing.Point(119, 14);
            this.chkFocusTargetClickThrough.Name = "chkFocusTargetClickThrough";
            this.chkFocusTargetClickThrough.Size = new System.Drawing.Size(85, 17);
            this.chkFocusTargetClickThrough.TabIndex = 34;
            this.chkFocusTargetClickThrough.Text = "Clickthrough";
            this.chkFocusTargetClickThrough.UseVisualStyleBackColor = true;
            this.chkFocusTargetClickThrough.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtFocusTargetLocationH
            // 
            this.txtFocusTargetLocationH.Location = new System.Drawing.Point(261, 66);
            this.txtFocusTargetLocationH.Name = "txtFocusTargetLocationH";
            this.txtFocusTargetLocationH.Size = new System.Drawing.Size(43, 20);
            this.txtFocusTargetLocationH.TabIndex = 8;
            this.txtFocusTargetLocationH.Leave += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtFocusTargetLocationW
            // 
            this.txtFocusTargetLocationW.Location = new System.Drawing.Point(210, 66);
            this.txtFocusTargetLocationW.Name = "txtFocusTargetLocationW";
            this.txtFocusTargetLocationW.Size = new System.Drawing.Size(43, 20);
            this.txtFocusTargetLocationW.TabIndex = 7;
            this.txtFocusTargetLocationW.Leave += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // cmdFocusTargetApply
            // 
            this.cmdFocusTargetApply.Location = new System.Drawing.Point(233, 287);
            this.cmdFocusTargetApply.Name = "cmdFocusTargetApply";
            this.cmdFocusTargetApply.Size = new System.Drawing.Size(125, 23);
            this.cmdFocusTargetApply.TabIndex = 11;
            this.cmdFocusTargetApply.Text = "Apply Colors";
            this.cmdFocusTargetApply.UseVisualStyleBackColor = true;
            this.cmdFocusTargetApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmdFocusTargetResetColors
            // 
            this.cmdFocusTargetResetColors.Location = new System.Drawing.Point(16, 287);
            this.cmdFocusTargetResetColors.Name = "cmdFocusTargetResetColors";
            this.cmdFocusTargetResetColors.Size = new System.Drawing.Size(125, 23);
            this.cmdFocusTargetResetColors.TabIndex = 10;
            this.cmdFocusTargetResetColors.Text = "Reset Colors";
            this.cmdFocusTargetResetColors.UseVisualStyleBackColor = true;
            this.cmdFocusTargetResetColors.Click += new System.EventHandler(this.cmdResetColors_Click);
            // 
            // dgvFocusTarget
            // 
            this.dgvFocusTarget.AllowUserToResizeRows = false;
            this.dgvFocusTarget.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvFocusTarget.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewButtonColumn1});
            this.dgvFocusTarget.Location = new System.Drawing.Point(16, 126);
            this.dgvFocusTarget.Name = "dgvFocusTarget";
            this.dgvFocusTarget.Size = new System.Drawing.Size(343, 150);
            this.dgvFocusTarget.TabIndex = 9;
            this.dgvFocusTarget.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvColors_CellContentClick);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "StartHP";
            dataGridViewCellStyle4.Format = "N0";
            dataGridViewCellStyle4.NullValue = "0";
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewTextBoxColumn1.FillWeight = 50F;
            this.dataGridViewTextBoxColumn1.HeaderText = "StartHP";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Width = 50;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "EndHP";
            dataGridViewCellStyle5.Format = "N0";
            dataGridViewCellStyle5.NullValue = "0";
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle5;
            this.dataGridViewTextBoxColumn2.FillWeight = 50F;
            this.dataGridViewTextBoxColumn2.HeaderText = "EndHP";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Width = 50;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "Color";
            this.dataGridViewTextBoxColumn3.HeaderText = "Color";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // dataGridViewButtonColumn1
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle6.NullValue = "Edit Color";
            this.dataGridViewButtonColumn1.DefaultCellStyle = dataGridViewCellStyle6;
            this.dataGridViewButtonColumn1.HeaderText = "";
            this.dataGridViewButtonColumn1.Name = "dataGridViewButtonColumn1";
            this.dataGridViewButtonColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewButtonColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dataGridViewButtonColumn1.Width = 80;
            // 
            // cmdFocusTargetChangeFont
            // 
            this.cmdFocusTargetChangeFont.Location = new System.Drawing.Point(233, 37);
            this.cmdFocusTargetChangeFont.Name = "cmdFocusTargetChangeFont";
            this.cmdFocusTargetChangeFont.Size = new System.Drawing.Size(125, 23);
            this.cmdFocusTargetChangeFont.TabIndex = 4;
            this.cmdFocusTargetChangeFont.Text = "Change Font";
            this.cmdFocusTargetChangeFont.UseVisualStyleBackColor = true;
            this.cmdFocusTargetChangeFont.Click += new System.EventHandler(this.cmdChangeFont_Click);
            // 
            // chkFocusTargetHideHP
            // 
            this.chkFocusTargetHideHP.AutoSize = true;
            this.chkFocusTargetHideHP.Location = new System.Drawing.Point(293, 14);
            this.chkFocusTargetHideHP.Name = "chkFocusTargetHideHP";
            this.chkFocusTargetHideHP.Size = new System.Drawing.Size(66, 17);
            this.chkFocusTargetHideHP.TabIndex = 3;
            this.chkFocusTargetHideHP.Text = "Hide HP";
            this.chkFocusTargetHideHP.UseVisualStyleBackColor = true;
            this.chkFocusTargetHideHP.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // chkFocusTargetHideName
            // 
            this.chkFocusTargetHideName.AutoSize = true;
            this.chkFocusTargetHideName.Location = new System.Drawing.Point(208, 14);
            this.chkFocusTargetHideName.Name = "chkFocusTargetHideName";
            this.chkFocusTargetHideName.Size = new System.Drawing.Size(79, 17);
            this.chkFocusTargetHideName.TabIndex = 2;
            this.chkFocusTargetHideName.Text = "Hide Name";
            this.chkFocusTargetHideName.UseVisualStyleBackColor = true;
            this.chkFocusTargetHideName.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtFocusTargetLocationY
            // 
            this.txtFocusTargetLocationY.Location = new System.Drawing.Point(161, 66);
            this.txtFocusTargetLocationY.Name = "txtFocusTargetLocationY";
            this.txtFocusTargetLocationY.Size = new System.Drawing.Size(43, 20);
            this.txtFocusTargetLocationY.TabIndex = 6;
            this.txtFocusTargetLocationY.TextChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 69);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 33;
            this.label2.Text = "Screen Position:";
            // 
            // chkFocusTargetHide
            // 
            this.chkFocusTargetHide.AutoSize = true;
            this.chkFocusTargetHide.Location = new System.Drawing.Point(22, 14);
            this.chkFocusTargetHide.Name = "chkFocusTargetHide";
            this.chkFocusTargetHide.Size = new System.Drawing.Size(87, 17);
            this.chkFocusTargetHide.TabIndex = 1;
            this.chkFocusTargetHide.Text = "Hide Overlay";
            this.chkFocusTargetHide.UseVisualStyleBackColor = true;
            this.chkFocusTargetHide.CheckedChanged += new System.EventHandler(this.chkFocusTargetHide_CheckedChanged);
            // 
            // txtFocusTargetLocationX
            // 
            this.txtFocusTargetLocationX.Location = new System.Drawing.Point(109, 66);
            this.txtFocusTargetLocationX.Name = "txtFocusTargetLocationX";
            this.txtFocusTargetLocationX.Size = new System.Drawing.Size(43, 20);
            this.txtFocusTargetLocationX.TabIndex = 5;
            this.txtFocusTargetLocationX.TextChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtFocusTargetColors
            // 
            this.txtFocusTargetColors.Location = new System.Drawing.Point(160, 290);
            this.txtFocusTargetColors.Name = "txtFocusTargetColors";
            this.txtFocusTargetColors.Size = new System.Drawing.Size(58, 20);
            this.txtFocusTargetColors.TabIndex = 0;
            this.txtFocusTargetColors.TabStop = false;
            this.txtFocusTargetColors.Visible = false;
            // 
            // txtFocusTargetFont
            // 
            this.txtFocusTargetFont.Location = new System.Drawing.Point(22, 37);
            this.txtFocusTargetFont.Name = "txtFocusTargetFont";
            this.txtFocusTargetFont.ReadOnly = true;
            this.txtFocusTargetFont.Size = new System.Drawing.Size(166, 20);
            this.txtFocusTargetFont.TabIndex = 0;
            this.txtFocusTargetFont.TabStop = false;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.chkHoverTargetSolidBackground);
            this.tabPage3.Controls.Add(this.label7);
            this.tabPage3.Controls.Add(this.nudHoverTargetOpacity);
            this.tabPage3.Controls.Add(this.chkHoverTargetClickThrough);
            this.tabPage3.Controls.Add(this.txtHoverTargetLocationH);
            this.tabPage3.Controls.Add(this.txtHoverTargetLocationW);
            this.tabPage3.Controls.Add(this.cmdHoverTargetApply);
            this.tabPage3.Controls.Add(this.cmdHoverTargetResetColors);
            this.tabPage3.Controls.Add(this.dgvHoverTarget);
            this.tabPage3.Controls.Add(this.cmdHoverTargetChangeFont);
            this.tabPage3.Controls.Add(this.chkHoverTargetHideHP);
            this.tabPage3.Controls.Add(this.chkHoverTargetHideName);
            this.tabPage3.Controls.Add(this.txtHoverTargetLocationY);
            this.tabPage3.Controls.Add(this.label3);
            this.tabPage3.Controls.Add(this.chkHoverTargetHide);
            this.tabPage3.Controls.Add(this.txtHoverTargetLocationX);
            this.tabPage3.Controls.Add(this.txtHoverTargetColors);
            this.tabPage3.Controls.Add(this.txtHoverTargetFont);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(374, 323);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Hover Target";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // chkHoverTargetSolidBackground
            // 
            this.chkHoverTargetSolidBackground.AutoSize = true;
            this.chkHoverTargetSolidBackground.Location = new System.Drawing.Point(208, 103);
            this.chkHoverTargetSolidBackground.Name = "chkHoverTargetSolidBackground";
            this.chkHoverTargetSolidBackground.Size = new System.Drawing.Size(117, 17);
            this.chkHoverTargetSolidBackground.TabIndex = 55;
            this.chkHoverTargetSolidBackground.Text = "Use Solid Color Bar";
            this.chkHoverTargetSolidBackground.UseVisualStyleBackColor = true;
            this.chkHoverTargetSolidBackground.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(19, 102);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(43, 13);
            this.label7.TabIndex = 54;
            this.label7.Text = "Opacity";
            // 
            // nudHoverTargetOpacity
            // 
            this.nudHoverTargetOpacity.Location = new System.Drawing.Point(109, 100);
            this.nudHoverTargetOpacity.Name = "nudHoverTargetOpacity";
            this.nudHoverTargetOpacity.Size = new System.Drawing.Size(79, 20);
            this.nudHoverTargetOpacity.TabIndex = 53;
            this.nudHoverTargetOpacity.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudHoverTargetOpacity.ValueChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // chkHoverTargetClickThrough
            // 
            this.chkHoverTargetClickThrough.AutoSize = true;
            this.chkHoverTargetClickThrough.Location = new System.Drawing.Point(119, 14);
            this.chkHoverTargetClickThrough.Name = "chkHoverTargetClickThrough";
            this.chkHoverTargetClickThrough.Size = new System.Drawing.Size(85, 17);
            this.chkHoverTargetClickThrough.TabIndex = 49;
            this.chkHoverTargetClickThrough.Text = "Clickthrough";
            this.chkHoverTargetClickThrough.UseVisualStyleBackColor = true;
            this.chkHoverTargetClickThrough.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtHoverTargetLocationH
            // 
            this.txtHoverTargetLocationH.Location = new System.Drawing.Point(261, 66);
            this.txtHoverTargetLocationH.Name = "txtHoverTargetLocationH";
            this.txtHoverTargetLocationH.Size = new System.Drawing.Size(43, 20);
            this.txtHoverTargetLocationH.TabIndex = 44;
            this.txtHoverTargetLocationH.Leave += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtHoverTargetLocationW
            // 
            this.txtHoverTargetLocationW.Location = new System.Drawing.Point(210, 66);
            this.txtHoverTargetLocationW.Name = "txtHoverTargetLocationW";
            this.txtHoverTargetLocationW.Size = new System.Drawing.Size(43, 20);
            this.txtHoverTargetLocationW.TabIndex = 43;
            this.txtHoverTargetLocationW.Leave += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // cmdHoverTargetApply
            // 
            this.cmdHoverTargetApply.Location = new System.Drawing.Point(233, 287);
            this.cmdHoverTargetApply.Name = "cmdHoverTargetApply";
            this.cmdHoverTargetApply.Size = new System.Drawing.Size(125, 23);
            this.cmdHoverTargetApply.TabIndex = 47;
            this.cmdHoverTargetApply.Text = "Apply Colors";
            this.cmdHoverTargetApply.UseVisualStyleBackColor = true;
            this.cmdHoverTargetApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmdHoverTargetResetColors
            // 
            this.cmdHoverTargetResetColors.Location = new System.Drawing.Point(16, 287);
            this.cmdHoverTargetResetColors.Name = "cmdHoverTargetResetColors";
            this.cmdHoverTargetResetColors.Size = new System.Drawing.Size(125, 23);
            this.cmdHoverTargetResetColors.TabIndex = 46;
            this.cmdHoverTargetResetColors.Text = "Reset Colors";
            this.cmdHoverTargetResetColors.UseVisualStyleBackColor = true;
            this.cmdHoverTargetResetColors.Click += new System.EventHandler(this.cmdResetColors_Click);
            // 
            // dgvHoverTarget
            // 
            this.dgvHoverTarget.AllowUserToResizeRows = false;
            this.dgvHoverTarget.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvHoverTarget.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn4,
            this.dataGridViewTextBoxColumn5,
            this.dataGridViewTextBoxColumn6,
            this.dataGridViewButtonColumn2});
            this.dgvHoverTarget.Location = new System.Drawing.Point(16, 126);
            this.dgvHoverTarget.Name = "dgvHoverTarget";
            this.dgvHoverTarget.Size = new System.Drawing.Size(343, 150);
            this.dgvHoverTarget.TabIndex = 45;
            this.dgvHoverTarget.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvColors_CellContentClick);
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.DataPropertyName = "StartHP";
            dataGridViewCellStyle7.Format = "N0";
            dataGridViewCellStyle7.NullValue = "0";
            this.dataGridViewTextBoxColumn4.DefaultCellStyle = dataGridViewCellStyle7;
            this.dataGridViewTextBoxColumn4.FillWeight = 50F;
            this.dataGridViewTextBoxColumn4.HeaderText = "StartHP";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.Width = 50;
            // 
            // dataGridViewTextBoxColumn5
            // 
            this.dataGridViewTextBoxColumn5.DataPropertyName = "EndHP";
            dataGridViewCellStyle8.Format = "N0";
            dataGridViewCellStyle8.NullValue = "0";
            this.dataGridViewTextBoxColumn5.DefaultCellStyle = dataGridViewCellStyle8;
            this.dataGridViewTextBoxColumn5.FillWeight = 50F;
            this.dataGridViewTextBoxColumn5.HeaderText = "EndHP";
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            this.dataGridViewTextBoxColumn5.Width = 50;
            // 
            // dataGridViewTextBoxColumn6
            // 
            this.dataGridViewTextBoxColumn6.DataPropertyName = "Color";
            this.dataGridViewTextBoxColumn6.HeaderText = "Color";
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            this.dataGridViewTextBoxColumn6.ReadOnly = true;
            this.dataGridViewTextBoxColumn6.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // dataGridViewButtonColumn2
            // 
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle9.NullValue = "Edit Color";
            this.dataGridViewButtonColumn2.DefaultCellStyle = dataGridViewCellStyle9;
            this.dataGridViewButtonColumn2.HeaderText = "";
            this.dataGridViewButtonColumn2.Name = "dataGridViewButtonColumn2";
            this.dataGridViewButtonColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewButtonColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dataGridViewButtonColumn2.Width = 80;
            // 
            // cmdHoverTargetChangeFont
            // 
            this.cmdHoverTargetChangeFont.Location = new System.Drawing.Point(233, 37);
            this.cmdHoverTargetChangeFont.Name = "cmdHoverTargetChangeFont";
            this.cmdHoverTargetChangeFont.Size = new System.Drawing.Size(125, 23);
            this.cmdHoverTargetChangeFont.TabIndex = 40;
            this.cmdHoverTargetChangeFont.Text = "Change Font";
            this.cmdHoverTargetChangeFont.UseVisualStyleBackColor = true;
            this.cmdHoverTargetChangeFont.Click += new System.EventHandler(this.cmdChangeFont_Click);
            // 
            // chkHoverTargetHideHP
            // 
            this.chkHoverTargetHideHP.AutoSize = true;
            this.chkHoverTargetHideHP.Location = new System.Drawing.Point(293, 14);
            this.chkHoverTargetHideHP.Name = "chkHoverTargetHideHP";
            this.chkHoverTargetHideHP.Size = new System.Drawing.Size(66, 17);
            this.chkHoverTargetHideHP.TabIndex = 39;
            this.chkHoverTargetHideHP.Text = "Hide HP";
            this.chkHoverTargetHideHP.UseVisualStyleBackColor = true;
            this.chkHoverTargetHideHP.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // chkHoverTargetHideName
            // 
            this.chkHoverTargetHideName.AutoSize = true;
            this.chkHoverTargetHideName.Location = new System.Drawing.Point(208, 14);
            this.chkHoverTargetHideName.Name = "chkHoverTargetHideName";
            this.chkHoverTargetHideName.Size = new System.Drawing.Size(79, 17);
            this.chkHoverTargetHideName.TabIndex = 38;
            this.chkHoverTargetHideName.Text = "Hide Name";
            this.chkHoverTargetHideName.UseVisualStyleBackColor = true;
            this.chkHoverTargetHideName.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtHoverTargetLocationY
            // 
            this.txtHoverTargetLocationY.Location = new System.Drawing.Point(161, 66);
            this.txtHoverTargetLocationY.Name = "txtHoverTargetLocationY";
            this.txtHoverTargetLocationY.Size = new System.Drawing.Size(43, 20);
            this.txtHoverTargetLocationY.TabIndex = 42;
            this.txtHoverTargetLocationY.TextChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 69);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(84, 13);
            this.label3.TabIndex = 48;
            this.label3.Text = "Screen Position:";
            // 
            // chkHoverTargetHide
            // 
            this.chkHoverTargetHide.AutoSize = true;
            this.chkHoverTargetHide.Location = new System.Drawing.Point(22, 14);
            this.chkHoverTargetHide.Name = "chkHoverTargetHide";
            this.chkHoverTargetHide.Size = new System.Drawing.Size(87, 17);
            this.chkHoverTargetHide.TabIndex = 37;
            this.chkHoverTargetHide.Text = "Hide Overlay";
            this.chkHoverTargetHide.UseVisualStyleBackColor = true;
            this.chkHoverTargetHide.CheckedChanged += new System.EventHandler(this.chkHoverTargetHide_CheckedChanged);
            // 
            // txtHoverTargetLocationX
            // 
            this.txtHoverTargetLocationX.Location = new System.Drawing.Point(109, 66);
            this.txtHoverTargetLocationX.Name = "txtHoverTargetLocationX";
            this.txtHoverTargetLocationX.Size = new System.Drawing.Size(43, 20);
            this.txtHoverTargetLocationX.TabIndex = 41;
            this.txtHoverTargetLocationX.TextChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtHoverTargetColors
            // 
            this.txtHoverTargetColors.Location = new System.Drawing.Point(160, 290);
            this.txtHoverTargetColors.Name = "txtHoverTargetColors";
            this.txtHoverTargetColors.Size = new System.Drawing.Size(58, 20);
            this.txtHoverTargetColors.TabIndex = 35;
            this.txtHoverTargetColors.TabStop = false;
            this.txtHoverTargetColors.Visible = false;
            // 
            // txtHoverTargetFont
            // 
            this.txtHoverTargetFont.Location = new System.Drawing.Point(22, 37);
            this.txtHoverTargetFont.Name = "txtHoverTargetFont";
            this.txtHoverTargetFont.ReadOnly = true;
            this.txtHoverTargetFont.Size = new System.Drawing.Size(166, 20);
            this.txtHoverTargetFont.TabIndex = 36;
            this.txtHoverTargetFont.TabStop = false;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.chkTargetOfTargetSolidBackground);
            this.tabPage4.Controls.Add(this.label8);
            this.tabPage4.Controls.Add(this.nudTargetOfTargetOpacity);
            this.tabPage4.Controls.Add(this.TargetOfTargetClickthrough);
            this.tabPage4.Controls.Add(this.TargetOfTargetLocationH);
            this.tabPage4.Controls.Add(this.TargetOfTargetLocationW);
            this.tabPage4.Controls.Add(this.cmdTargetOfTargetApply);
            this.tabPage4.Controls.Add(this.cmdTargetOfTargetResetColors);
            this.tabPage4.Controls.Add(this.dgvTargetOfTarget);
            this.tabPage4.Controls.Add(this.cmdTargetOfTargetChangeFont);
            this.tabPage4.Controls.Add(this.TargetOfTargetHideHP);
            this.tabPage4.Controls.Add(this.TargetOfTargetHideName);
            this.tabPage4.Controls.Add(this.TargetOfTargetLocationY);
            this.tabPage4.Controls.Add(this.label4);
            this.tabPage4.Controls.Add(this.chkTargetOfTargetHideOverlay);
            this.tabPage4.Controls.Add(this.TargetOfTargetLocationX);
            this.tabPage4.Controls.Add(this.txtTargetOfTargetColors);
            this.tabPage4.Controls.Add(this.txtTargetOfTargetFont);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(374, 323);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Target of Target";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // chkTargetOfTargetSolidBackground
            // 
            this.chkTargetOfTargetSolidBackground.AutoSize = true;
            this.chkTargetOfTargetSolidBackground.Location = new System.Drawing.Point(208, 103);
            this.chkTargetOfTargetSolidBackground.Name = "chkTargetOfTargetSolidBackground";
            this.chkTargetOfTargetSolidBackground.Size = new System.Drawing.Size(117, 17);
            this.chkTargetOfTargetSolidBackground.TabIndex = 70;
            this.chkTargetOfTargetSolidBackground.Text = "Use Solid Color Bar";
            this.chkTargetOfTargetSolidBackground.UseVisualStyleBackColor = true;
            this.chkTargetOfTargetSolidBackground.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(19, 102);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(43, 13);
            this.label8.TabIndex = 69;
            this.label8.Text = "Opacity";
            // 
            // nudTargetOfTargetOpacity
            // 
            this.nudTargetOfTargetOpacity.Location = new System.Drawing.Point(109, 100);
            this.nudTargetOfTargetOpacity.Name = "nudTargetOfTargetOpacity";
            this.nudTargetOfTargetOpacity.Size = new System.Drawing.Size(79, 20);
            this.nudTargetOfTargetOpacity.TabIndex = 68;
            this.nudTargetOfTargetOpacity.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudTargetOfTargetOpacity.ValueChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // TargetOfTargetClickthrough
            // 
            this.TargetOfTargetClickthrough.AutoSize = true;
            this.TargetOfTargetClickthrough.Location = new System.Drawing.Point(119, 14);
            this.TargetOfTargetClickthrough.Name = "TargetOfTargetClickthrough";
            this.TargetOfTargetClickthrough.Size = new System.Drawing.Size(85, 17);
            this.TargetOfTargetClickthrough.TabIndex = 64;
            this.TargetOfTargetClickthrough.Text = "Clickthrough";
            this.TargetOfTargetClickthrough.UseVisualStyleBackColor = true;
            this.TargetOfTargetClickthrough.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // TargetOfTargetLocationH
            // 
            this.TargetOfTargetLocationH.Location = new System.Drawing.Point(261, 66);
            this.TargetOfTargetLocationH.Name = "TargetOfTargetLocationH";
            this.TargetOfTargetLocationH.Size = new System.Drawing.Size(43, 20);
            this.TargetOfTargetLocationH.TabIndex = 59;
            this.TargetOfTargetLocationH.Leave += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // TargetOfTargetLocationW
            // 
            this.TargetOfTargetLocationW.Location = new System.Drawing.Point(210, 66);
            this.TargetOfTargetLocationW.Name = "TargetOfTargetLocationW";
            this.TargetOfTargetLocationW.Size = new System.Drawing.Size(43, 20);
            this.TargetOfTargetLocationW.TabIndex = 58;
            this.TargetOfTargetLocationW.Leave += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // cmdTargetOfTargetApply
            // 
            this.cmdTargetOfTargetApply.Location = new System.Drawing.Point(233, 287);
            this.cmdTargetOfTargetApply.Name = "cmdTargetOfTargetApply";
            this.cmdTargetOfTargetApply.Size = new System.Drawing.Size(125, 23);
            this.cmdTargetOfTargetApply.TabIndex = 62;
            this.cmdTargetOfTargetApply.Text = "Apply Colors";
            this.cmdTargetOfTargetApply.UseVisualStyleBackColor = true;
            this.cmdTargetOfTargetApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmdTargetOfTargetResetColors
            // 
            this.cmdTargetOfTargetResetColors.Location = new System.Drawing.Point(16, 287);
            this.cmdTargetOfTargetResetColors.Name = "cmdTargetOfTargetResetColors";
            this.cmdTargetOfTargetResetColors.Size = new System.Drawing.Size(125, 23);
            this.cmdTargetOfTargetResetColors.TabIndex = 61;
            this.cmdTargetOfTargetResetColors.Text = "Reset Colors";
            this.cmdTargetOfTargetResetColors.UseVisualStyleBackColor = true;
            this.cmdTargetOfTargetResetColors.Click += new System.EventHandler(this.cmdResetColors_Click);
            // 
            // dgvTargetOfTarget
            // 
            this.dgvTargetOfTarget.AllowUserToResizeRows = false;
            this.dgvTargetOfTarget.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTargetOfTarget.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn7,
            this.dataGridViewTextBoxColumn8,
            this.dataGridViewTextBoxColumn9,
            this.dataGridViewButtonColumn3});
            this.dgvTargetOfTarget.Location = new System.Drawing.Point(16, 126);
            this.dgvTargetOfTarget.Name = "dgvTargetOfTarget";
            this.dgvTargetOfTarget.Size = new System.Drawing.Size(343, 150);
            this.dgvTargetOfTarget.TabIndex = 60;
            this.dgvTargetOfTarget.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvColors_CellContentClick);
            // 
            // dataGridViewTextBoxColumn7
            // 
            this.dataGridViewTextBoxColumn7.DataPropertyName = "StartHP";
            dataGridViewCellStyle10.Format = "N0";
            dataGridViewCellStyle10.NullValue = "0";
            this.dataGridViewTextBoxColumn7.DefaultCellStyle = dataGridViewCellStyle10;
            this.dataGridViewTextBoxColumn7.FillWeight = 50F;
            this.dataGridViewTextBoxColumn7.HeaderText = "StartHP";
            this.dataGridViewTextBoxColumn7.Name = "dataGridViewTextBoxColumn7";
            this.dataGridViewTextBoxColumn7.Width = 50;
            // 
            // dataGridViewTextBoxColumn8
            // 
            this.dataGridViewTextBoxColumn8.DataPropertyName = "EndHP";
            dataGridViewCellStyle11.Format = "N0";
            dataGridViewCellStyle11.NullValue = "0";
            this.dataGridViewTextBoxColumn8.DefaultCellStyle = dataGridViewCellStyle11;
            this.dataGridViewTextBoxColumn8.FillWeight = 50F;
            this.dataGridViewTextBoxColumn8.HeaderText = "EndHP";
            this.dataGridViewTextBoxColumn8.Name = "dataGridViewTextBoxColumn8";
            this.dataGridViewTextBoxColumn8.Width = 50;
            // 
            // dataGridViewTextBoxColumn9
            // 
            this.dataGridViewTextBoxColumn9.DataPropertyName = "Color";
            this.dataGridViewTextBoxColumn9.HeaderText = "Color";
            this.dataGridViewTextBoxColumn9.Name = "dataGridViewTextBoxColumn9";
            this.dataGridViewTextBoxColumn9.ReadOnly = true;
            this.dataGridViewTextBoxColumn9.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // dataGridViewButtonColumn3
            // 
            dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle12.NullValue = "Edit Color";
            this.dataGridViewButtonColumn3.DefaultCellStyle = dataGridViewCellStyle12;
            this.dataGridViewButtonColumn3.HeaderText = "";
            this.dataGridViewButtonColumn3.Name = "dataGridViewButtonColumn3";
            this.dataGridViewButtonColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewButtonColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dataGridViewButtonColumn3.Width = 80;
            // 
            // cmdTargetOfTargetChangeFont
            // 
            this.cmdTargetOfTargetChangeFont.Location = new System.Drawing.Point(233, 37);
            this.cmdTargetOfTargetChangeFont.Name = "cmdTargetOfTargetChangeFont";
            this.cmdTargetOfTargetChangeFont.Size = new System.Drawing.Size(125, 23);
            this.cmdTargetOfTargetChangeFont.TabIndex = 55;
            this.cmdTargetOfTargetChangeFont.Text = "Change Font";
            this.cmdTargetOfTargetChangeFont.UseVisualStyleBackColor = true;
            this.cmdTargetOfTargetChangeFont.Click += new System.EventHandler(this.cmdChangeFont_Click);
            // 
            // TargetOfTargetHideHP
            // 
            this.TargetOfTargetHideHP.AutoSize = true;
            this.TargetOfTargetHideHP.Location = new System.Drawing.Point(293, 14);
            this.TargetOfTargetHideHP.Name = "TargetOfTargetHideHP";
            this.TargetOfTargetHideHP.Size = new System.Drawing.Size(66, 17);
            this.TargetOfTargetHideHP.TabIndex = 54;
            this.TargetOfTargetHideHP.Text = "Hide HP";
            this.TargetOfTargetHideHP.UseVisualStyleBackColor = true;
            this.TargetOfTargetHideHP.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // TargetOfTargetHideName
            // 
            this.TargetOfTargetHideName.AutoSize = true;
            this.TargetOfTargetHideName.Location = new System.Drawing.Point(208, 14);
            this.TargetOfTargetHideName.Name = "TargetOfTargetHideName";
            this.TargetOfTargetHideName.Size = new System.Drawing.Size(79, 17);
            this.TargetOfTargetHideName.TabIndex = 53;
            this.TargetOfTargetHideName.Text = "Hide Name";
            this.TargetOfTargetHideName.UseVisualStyleBackColor = true;
            this.TargetOfTargetHideName.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // TargetOfTargetLocationY
            // 
            this.TargetOfTargetLocationY.Location = new System.Drawing.Point(161, 66);
            this.TargetOfTargetLocationY.Name = "TargetOfTargetLocationY";
            this.TargetOfTargetLocationY.Size = new System.Drawing.Size(43, 20);
            this.TargetOfTargetLocationY.TabIndex = 57;
            this.TargetOfTargetLocationY.TextChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(19, 69);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(84, 13);
            this.label4.TabIndex = 63;
            this.label4.Text = "Screen Position:";
            // 
            // chkTargetOfTargetHideOverlay
            // 
            this.chkTargetOfTargetHideOverlay.AutoSize = true;
            this.chkTargetOfTargetHideOverlay.Location = new System.Drawing.Point(22, 14);
            this.chkTargetOfTargetHideOverlay.Name = "chkTargetOfTargetHideOverlay";
            this.chkTargetOfTargetHideOverlay.Size = new System.Drawing.Size(87, 17);
            this.chkTargetOfTargetHideOverlay.TabIndex = 52;
            this.chkTargetOfTargetHideOverlay.Text = "Hide Overlay";
            this.chkTargetOfTargetHideOverlay.UseVisualStyleBackColor = true;
            this.chkTargetOfTargetHideOverlay.CheckedChanged += new System.EventHandler(this.chkTargetOfTargetHideOverlay_CheckedChanged);
            // 
            // TargetOfTargetLocationX
            // 
            this.TargetOfTargetLocationX.Location = new System.Drawing.Point(109, 66);
            this.TargetOfTargetLocationX.Name = "TargetOfTargetLocationX";
            this.TargetOfTargetLocationX.Size = new System.Drawing.Size(43, 20);
            this.TargetOfTargetLocationX.TabIndex = 56;
            this.TargetOfTargetLocationX.TextChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // txtTargetOfTargetColors
            // 
            this.txtTargetOfTargetColors.Location = new System.Drawing.Point(160, 290);
            this.txtTargetOfTargetColors.Name = "txtTargetOfTargetColors";
            this.txtTargetOfTargetColors.Size = new System.Drawing.Size(58, 20);
            this.txtTargetOfTargetColors.TabIndex = 50;
            this.txtTargetOfTargetColors.TabStop = false;
            this.txtTargetOfTargetColors.Visible = false;
            // 
            // txtTargetOfTargetFont
            // 
            this.txtTargetOfTargetFont.Location = new System.Drawing.Point(22, 37);
            this.txtTargetOfTargetFont.Name = "txtTargetOfTargetFont";
            this.txtTargetOfTargetFont.ReadOnly = true;
            this.txtTargetOfTargetFont.Size = new System.Drawing.Size(166, 20);
            this.txtTargetOfTargetFont.TabIndex = 51;
            this.txtTargetOfTargetFont.TabStop = false;
            // 
            // chkAlternateOverlayHide
            // 
            this.chkAlternateOverlayHide.AutoSize = true;
            this.chkAlternateOverlayHide.Location = new System.Drawing.Point(20, 368);
            this.chkAlternateOverlayHide.Name = "chkAlternateOverlayHide";
            this.chkAlternateOverlayHide.Size = new System.Drawing.Size(209, 17);
            this.chkAlternateOverlayHide.TabIndex = 41;
            this.chkAlternateOverlayHide.TabStop = false;
            this.chkAlternateOverlayHide.Text = "Use alternate Overlay hiding technique";
            this.chkAlternateOverlayHide.UseVisualStyleBackColor = true;
            this.chkAlternateOverlayHide.CheckedChanged += new System.EventHandler(this.OverlaySettings_Changed);
            // 
            // OverlaySettingsPropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkAlternateOverlayHide);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.chkEnableOverlay);
            this.Name = "OverlaySettings";
            this.Size = new System.Drawing.Size(411, 410);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTargetOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTarget)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudFocusTargetOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvFocusTarget)).EndInit();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudHoverTargetOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvHoverTarget)).EndInit();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTargetOfTargetOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTargetOfTarget)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

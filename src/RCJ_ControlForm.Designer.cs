namespace CS.Rescue
{
    partial class RCJ_ControlForm
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Panel panel_Game;
        private System.Windows.Forms.Panel panel_Map;
        private System.Windows.Forms.Panel panel_Sensors;
        private System.Windows.Forms.PictureBox PB_VirtualBlue;
        private System.Windows.Forms.PictureBox PB_VirtualRed;
        private System.Windows.Forms.PictureBox PB_RealBlue;
        private System.Windows.Forms.PictureBox PB_RealRed;
        private System.Windows.Forms.Label lb_Blue_Load;
        private System.Windows.Forms.Label lb_Blue_Relocate;
        private System.Windows.Forms.Label lb_Blue_Quit;
        private System.Windows.Forms.Label lb_Red_Load;
        private System.Windows.Forms.Label lb_Red_Relocate;
        private System.Windows.Forms.Label lb_Red_Quit;
        private System.Windows.Forms.Label lb_GameVirtual;
        private System.Windows.Forms.Label lb_GameCoSpace;
        private System.Windows.Forms.Label lb_GamePenalty;
        private System.Windows.Forms.Label lb_WorldA;
        private System.Windows.Forms.Label lb_WorldB;
        private System.Windows.Forms.Label lb_CompetitionPanel;
        private System.Windows.Forms.Label lb_PracricePanel;
        private System.Windows.Forms.PictureBox pB_GamePlay;
        private System.Windows.Forms.PictureBox pB_GamePause;
        private System.Windows.Forms.PictureBox pB_GameStop;
        private System.Windows.Forms.PictureBox pB_GameReset;
        private System.Windows.Forms.PictureBox pB_AI;
        private System.Windows.Forms.PictureBox pB_AIDebug;
        private System.Windows.Forms.PictureBox picJoystickA;
        private System.Windows.Forms.Label label_MapPanel;
        private System.Windows.Forms.PictureBox pB_MapCtl;
        private System.Windows.Forms.PictureBox PB_FieldMap;
        private System.Windows.Forms.Label label_Map_Map;
        private System.Windows.Forms.Label label_Map_Camera;
        private System.Windows.Forms.Label label_Map_Edit;
        private System.Windows.Forms.Label label_SensorPanel;
        private System.Windows.Forms.PictureBox pB_SensorsCtl;
        private System.Windows.Forms.PictureBox pB_Sensors;
        private System.Windows.Forms.Timer MyUpdate;
        private System.Windows.Forms.Timer PosHis;

        private System.Windows.Forms.Label NewLabel(string name, string text, int x, int y, System.EventHandler click)
        {
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.Name = name;
            label.Text = text;
            label.AutoSize = true;
            label.ForeColor = System.Drawing.Color.White;
            label.BackColor = System.Drawing.Color.Transparent;
            label.Location = new System.Drawing.Point(x, y);
            if (click != null) label.Click += click;
            return label;
        }

        private System.Windows.Forms.PictureBox NewPicture(string name, int x, int y, int width, int height, System.EventHandler click)
        {
            System.Windows.Forms.PictureBox box = new System.Windows.Forms.PictureBox();
            box.Name = name;
            box.Location = new System.Drawing.Point(x, y);
            box.Size = new System.Drawing.Size(width, height);
            box.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            box.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            if (click != null) box.Click += click;
            return box;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();

            // panel_Game: robots, teams, game type, worlds and game buttons
            this.panel_Game = new System.Windows.Forms.Panel();
            this.panel_Game.Name = "panel_Game";
            this.panel_Game.Location = new System.Drawing.Point(4, 4);
            this.panel_Game.Size = new System.Drawing.Size(211, 250);
            this.panel_Game.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.panel_Game.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;

            this.PB_VirtualBlue = NewPicture("PB_VirtualBlue", 5, 5, 48, 48, this.PB_VirtualBlue_Click);
            this.PB_RealBlue = NewPicture("PB_RealBlue", 55, 5, 48, 48, this.PB_RealBlue_Click);
            this.PB_RealBlue.DoubleClick += this.PB_RealBlue_DoubleClick;
            this.PB_VirtualRed = NewPicture("PB_VirtualRed", 107, 5, 48, 48, this.PB_VirtualRed_Click);
            this.PB_RealRed = NewPicture("PB_RealRed", 157, 5, 48, 48, this.PB_RealRed_Click);
            this.PB_RealRed.DoubleClick += this.PB_RealRed_DoubleClick;

            this.lb_Blue_Load = NewLabel("lb_Blue_Load", "Load", 5, 58, this.lb_Blue_Load_Click);
            this.lb_Blue_Relocate = NewLabel("lb_Blue_Relocate", "Relocate", 5, 74, this.lb_Blue_Relocate_Click);
            this.lb_Blue_Quit = NewLabel("lb_Blue_Quit", "Quit", 65, 58, this.lb_Blue_Quit_Click);
            this.lb_Red_Load = NewLabel("lb_Red_Load", "Load", 107, 58, this.lb_Red_Load_Click);
            this.lb_Red_Relocate = NewLabel("lb_Red_Relocate", "Relocate", 107, 74, this.lb_Red_Relocate_Click);
            this.lb_Red_Quit = NewLabel("lb_Red_Quit", "Quit", 167, 58, this.lb_Red_Quit_Click);

            this.pB_GamePlay = NewPicture("pB_GamePlay", 5, 93, 32, 32, this.pB_GamePlay_Click);
            this.pB_GamePause = NewPicture("pB_GamePause", 40, 93, 32, 32, this.pB_GamePause_Click);
            this.pB_GameStop = NewPicture("pB_GameStop", 80, 93, 32, 32, this.pB_GameStop_Click);
            this.pB_GameReset = NewPicture("pB_GameReset", 137, 93, 32, 32, this.pB_GameReset_Click);
            this.pB_AI = NewPicture("pB_AI", 120, 93, 32, 32, this.pB_AI_Click);
            this.pB_AIDebug = NewPicture("pB_AIDebug", 160, 93, 32, 32, this.pB_AIDebug_Click);

            this.lb_GameVirtual = NewLabel("lb_GameVirtual", "Virtual", 5, 135, this.lb_GameVirtual_Click);
            this.lb_GameCoSpace = NewLabel("lb_GameCoSpace", "Real", 60, 135, this.lb_GameCoSpace_Click);
            this.lb_GamePenalty = NewLabel("lb_GamePenalty", "Penalty", 130, 135, this.lb_GamePenalty_Click);
            this.lb_WorldA = NewLabel("lb_WorldA", "World A", 5, 155, this.lb_WorldA_Click);
            this.lb_WorldB = NewLabel("lb_WorldB", "World B", 60, 155, this.lb_WorldB_Click);

            this.picJoystickA = NewPicture("picJoystickA", 130, 150, 64, 64, null);
            this.picJoystickA.MouseMove += this.picJoystickA_MouseMove;
            this.picJoystickA.MouseLeave += this.picJoystickA_MouseLeave;
            this.picJoystickA.MouseUp += this.picJoystickA_MouseUp;

            this.lb_PracricePanel = NewLabel("lb_PracricePanel", "Practice", 5, 228, this.lb_ControlPanel_Click);
            this.lb_CompetitionPanel = NewLabel("lb_CompetitionPanel", "Competition", 100, 228, this.lb_CompetitionPanel_Click);

            this.panel_Game.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.PB_VirtualBlue, this.PB_RealBlue, this.PB_VirtualRed, this.PB_RealRed,
                this.lb_Blue_Load, this.lb_Blue_Relocate, this.lb_Blue_Quit,
                this.lb_Red_Load, this.lb_Red_Relocate, this.lb_Red_Quit,
                this.pB_GamePlay, this.pB_GamePause, this.pB_GameStop, this.pB_GameReset, this.pB_AI, this.pB_AIDebug,
                this.lb_GameVirtual, this.lb_GameCoSpace, this.lb_GamePenalty, this.lb_WorldA, this.lb_WorldB,
                this.picJoystickA, this.lb_PracricePanel, this.lb_CompetitionPanel });

            // panel_Map: the field map or the robot's camera
            this.panel_Map = new System.Windows.Forms.Panel();
            this.panel_Map.Name = "panel_Map";
            this.panel_Map.Location = new System.Drawing.Point(4, 258);
            this.panel_Map.Size = new System.Drawing.Size(211, 200);
            this.panel_Map.BackColor = System.Drawing.Color.FromArgb(48, 48, 48);

            this.label_MapPanel = NewLabel("label_MapPanel", "Map", 3, 2, null);
            this.pB_MapCtl = NewPicture("pB_MapCtl", 192, 1, 16, 16, this.pB_MapCtl_Click);
            this.label_Map_Map = NewLabel("label_Map_Map", "Map", 2, 30, this.label_Map_Map_Click);
            this.label_Map_Camera = NewLabel("label_Map_Camera", "Cam", 2, 60, this.label_Map_Camera_Click);
            this.label_Map_Edit = NewLabel("label_Map_Edit", "Edit", 2, 90, this.label_Map_Edit_Click);
            this.PB_FieldMap = NewPicture("PB_FieldMap", 26, 22, 180, 135, null);
            this.PB_FieldMap.MouseClick += this.PB_FieldMap_MouseClick;

            this.panel_Map.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label_MapPanel, this.pB_MapCtl, this.label_Map_Map, this.label_Map_Camera, this.label_Map_Edit, this.PB_FieldMap });

            // panel_Sensors: the selected robot's sensor readings
            this.panel_Sensors = new System.Windows.Forms.Panel();
            this.panel_Sensors.Name = "panel_Sensors";
            this.panel_Sensors.Location = new System.Drawing.Point(4, 462);
            this.panel_Sensors.Size = new System.Drawing.Size(211, 340);
            this.panel_Sensors.BackColor = System.Drawing.Color.FromArgb(48, 48, 48);

            this.label_SensorPanel = NewLabel("label_SensorPanel", "Sensors", 3, 2, null);
            this.pB_SensorsCtl = NewPicture("pB_SensorsCtl", 192, 1, 16, 16, this.pB_SensorsCtl_Click);
            this.pB_Sensors = NewPicture("pB_Sensors", 0, 18, 211, 320, null);
            this.pB_Sensors.Paint += this.pB_Sensors_Paint;

            this.panel_Sensors.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label_SensorPanel, this.pB_SensorsCtl, this.pB_Sensors });

            // Timers: the game tick, and the slower position history
            this.MyUpdate = new System.Windows.Forms.Timer(this.components);
            this.MyUpdate.Interval = 50;
            this.MyUpdate.Tick += this.MyUpdate_Tick;
            this.MyUpdate.Enabled = true;
            this.PosHis = new System.Windows.Forms.Timer(this.components);
            this.PosHis.Interval = 1000;
            this.PosHis.Tick += this.PosHis_Tick;
            this.PosHis.Enabled = true;

            // RCJ_ControlForm
            this.ClientSize = new System.Drawing.Size(219, 806);
            this.BackColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.Controls.Add(this.panel_Game);
            this.Controls.Add(this.panel_Map);
            this.Controls.Add(this.panel_Sensors);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.KeyPreview = true;
            this.Name = "RCJ_ControlForm";
            this.Text = "Rescue Simulator";
            this.TopMost = true;
            this.Load += this.RCJ_ControlForm_Load;
            this.FormClosing += this.RCJ_ControlForm_FormClosing;
            this.KeyDown += this.RCJ_ControlForm_KeyDown;
            this.KeyUp += this.RCJ_ControlForm_KeyUp;
            this.ResumeLayout(false);
        }
    }
}

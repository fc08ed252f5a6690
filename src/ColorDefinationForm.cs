/*
 * Edits the robot's list of colour ranges, each holding a name, a min and max for three channels
 * and an area min and max. Picking a range in the list box loads it into the name box and eight
 * up-downs, and each later edit is copied back into that same range object, after which the
 * robot's colour space and lookup table are refreshed. A timer keeps the preview showing the
 * robot's front-camera bitmap; hovering shows a pixel's RGB and HSL values, and clicking copies a
 * 16x16 patch into an enlarged view. Save and Cancel move cloned ranges between the window and the
 * robot, and a button writes the ranges to a C header.
 */
namespace CS.Rescue
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using CS.Rescue.Lib;
    using ColorRange = CS.Rescue.Lib.DIY_WheelWithArm_RobotEntity.ColorRange;

    public class ColorDefinationForm : Form
    {
        private Button bt_Add_Color;
        private Button bt_Cancel;
        private Button bt_C_Code;
        private Button bt_Del_Color;
        private Button bt_Save;
        private IContainer components = null;
        /// <summary>
        /// The range that the editing controls write into. It is null until a list entry is picked
        /// or Add runs, and again after Delete, and while null, edits change only the colour space
        /// and lookup table.
        /// </summary>
        private ColorRange curColor = null;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Timer Image_Update;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label6;
        private Label label_B;
        private Label label_G;
        private Label label_HSL;
        private Label label_R;
        private Label label_RGB;
        private Label label_XY;
        private ListBox list_Colors;
        /// <summary>
        /// The ranges that Cancel puts back. They are cloned, so edits to the live ranges never
        /// reach them.
        /// </summary>
        private List<ColorRange> savedColors = new List<ColorRange>();
        private bool savedRGBColorSpace;
        /// <summary>
        /// True while a picked range is being loaded into the up-downs. Their handlers then skip
        /// both the min/max ordering and the copy back into curColor.
        /// </summary>
        private bool bColors_Selected_Update = false;
        private NumericUpDown nUD_Max_A;
        private NumericUpDown nUD_Max1;
        private NumericUpDown nUD_Max2;
        private NumericUpDown nUD_Max3;
        private NumericUpDown nUD_Min_A;
        private NumericUpDown nUD_Min1;
        private NumericUpDown nUD_Min2;
        private NumericUpDown nUD_Min3;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private DIY_WheelWithArm_RobotEntity rob = null;
        private RadioButton radio_ColorCoded;
        private RadioButton radio_HSL;
        private RadioButton radio_Origin;
        private RadioButton radio_RGB;
        /// <summary>
        /// List slot of curColor, which the name handler uses to refresh that entry's text. It is
        /// -1 after a delete.
        /// </summary>
        private int selected_idx;
        private TextBox textBox_Name;

        public ColorDefinationForm(DIY_WheelWithArm_RobotEntity robot)
        {
            this.rob = robot;
            this.InitializeComponent();
            if (this.rob.colors != null)
            {
                foreach (ColorRange range in this.rob.colors)
                {
                    // The list box shows the robot's own range objects, so edits go straight into
                    // rob.colors. The clones in savedColors are kept apart from them.
                    this.savedColors.Add(range.Clone());
                    this.list_Colors.Items.Add(range);
                }
            }
            this.savedRGBColorSpace = this.rob.bRGBColorSpace;
            this.radio_RGB.Checked = this.rob.bRGBColorSpace;
            this.radio_HSL.Checked = !this.rob.bRGBColorSpace;
            this.radio_ColorCoded.Checked = this.rob.bColorCodedImage;
            this.radio_Origin.Checked = !this.rob.bColorCodedImage;
            this.rob.bShowFrontCam = true;
        }

        /// <summary>
        /// Returns a new bitmap the size of section, holding that part of srcBitmap drawn at its
        /// top-left corner. The caller owns the result and must dispose of it.
        /// </summary>
        private Bitmap BMPCopy(Bitmap srcBitmap, Rectangle section)
        {
            Bitmap image = new Bitmap(section.Width, section.Height);
            Graphics graphics = Graphics.FromImage(image);
            graphics.DrawImage(srcBitmap, 0, 0, section, GraphicsUnit.Pixel);
            graphics.Dispose();
            return image;
        }

        private void bt_Add_Color_Click(object sender, EventArgs e)
        {
            // The new range starts with an empty name and all zeros. It is made current without
            // being selected in the list, so the up-downs still show the last range's values, and
            // the next edit copies all of them into it.
            ColorRange item = new ColorRange("", 0, 0, 0, 0, 0, 0);
            this.rob.colors.Add(item);
            this.list_Colors.Items.Add(item);
            this.curColor = item;
            // The new item is last, so its slot is Count - 1, and a name typed next relabels this
            // entry.
            this.selected_idx = this.list_Colors.Items.Count - 1;
        }

        private void bt_C_Code_Click(object sender, EventArgs e)
        {
            // Builds the header text one line at a time. Each range becomes a row in the order
            // Min1, Max1, Min2, Max2, Min3, Max3, AMin, AMax, and the robot's colour space decides
            // whether RGB_COLOR is defined or commented out.
            string code = "";
            code = code + "//////////////////////////\r\n";
            code = code + "//Color Defination\r\n";
            code = code + "\r\n";
            if (this.rob.bRGBColorSpace)
            {
                code = code + "#define RGB_COLOR\r\n\r\n";
            }
            else
            {
                code = code + "//#define RGB_COLOR\r\n\r\n";
            }
            code = code + "//if RGB_COLOR is defined,  Color Range is { R-Min, R-Max, G-Min, G-Max, B-Min, B-Max, Area-Min, Area-Max};\r\n";
            code = code + "//if RGB_COLOR isn't defined,  Color Range is { H-Min, H-Max, S-Min, S-Max, L-Min, L-Max,Area-Min, Area-Max};\r\n";
            code = code + "//The unit of area is cm2, the red color patch should be no less than 9 cm2 and no larger than 76 cm2\r\n\r\n";
            // With no ranges, one full-span row with area 0..0 is written, and max_color is 0.
            if (this.rob.colors.Count == 0)
            {
                code = code + "unsigned char Color_Range[1][8] = {{0,255,0,255,0,255,0,0}};\r\n";
            }
            else
            {
                // For two ranges this declares Color_Range[3][8], lists two rows, and then writes
                // max_color = 2.
                code = code + "unsigned char Color_Range[" + (this.rob.colors.Count + 1) + "][8] = {\r\n";
                foreach (ColorRange range in this.rob.colors)
                {
                    code = code + "    {" + range.Min1.ToString() + "," + range.Max1.ToString() + "," + range.Min2.ToString() + "," + range.Max2.ToString() + "," + range.Min3.ToString() + "," + range.Max3.ToString() + "," + range.AMin.ToString() + "," + range.AMax.ToString() + "},\r\n";
                }
                code = code + "};\r\n";
            }
            code = code + "int max_color = " + this.rob.colors.Count + ";\r\n";
            code = code + "\r\n";
            code = code + "//End   Color Defination\r\n";
            code = code + "//////////////////////////\r\n";
            // Nothing is written if the dialog is cancelled. The dialog is disposed either way.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.RestoreDirectory = true;
            dialog.FileName = "Color.h";
            dialog.AddExtension = true;
            dialog.Filter = "Head File|*.h|ALL File|*.*";
            dialog.Title = "Save";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                File.WriteAllText(dialog.FileName, code);
            }
            dialog.Dispose();
        }

        private void bt_Cancel_Click(object sender, EventArgs e)
        {
            // Yes puts the copies taken when the window opened or was last saved, and that colour
            // space, back into the robot and closes; No keeps the window and the changes.
            if (MessageBox.Show("Quit without save changes?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Clones are put back rather than the saved objects themselves, so savedColors is
                // never edited and a second Cancel gives the same result.
                this.rob.colors.Clear();
                foreach (ColorRange range in this.savedColors)
                {
                    this.rob.colors.Add(range.Clone());
                }
                this.rob.bRGBColorSpace = this.savedRGBColorSpace;
                // The lookup table is rebuilt because the ranges and the colour space may both
                // have changed.
                this.rob.InitLookupTable();
                this.Close();
            }
        }

        private void bt_Del_Color_Click(object sender, EventArgs e)
        {
            if (this.list_Colors.SelectedItem == null)
            {
                MessageBox.Show("Please select a Color");
            }
            else
            {
                // The range is removed from the robot first, while SelectedItem still points at
                // it, because removing the item from the list box changes the selection.
                this.rob.colors.Remove((ColorRange)this.list_Colors.SelectedItem);
                this.list_Colors.Items.Remove(this.list_Colors.SelectedItem);
                this.curColor = null;
                this.selected_idx = -1;
            }
        }

        private void bt_Save_Click(object sender, EventArgs e)
        {
            // Saving stores the robot's current ranges, which already carry every edit made in
            // this window; they become what Cancel returns to.
            this.rob.SaveColorRanges();
            this.savedColors = this.rob.colors.ConvertAll(range => range.Clone());
            this.savedRGBColorSpace = this.rob.bRGBColorSpace;
        }

        private void ColorDefinationForm_Load(object sender, EventArgs e)
        {
            // A 320x240 preview matches the limits the mouse handlers use: x from 0 to 319 and y
            // from 0 to 239.
            this.pictureBox1.Size = new Size(320, 240);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Image_Update_Tick(object sender, EventArgs e)
        {
            // The timer is enabled when the form is built and only swaps in the robot's current
            // bitmap. The hover and click handlers read pixels from whatever image is set here.
            this.pictureBox1.BackgroundImage = this.rob.FrontCamBMP;
        }

        /// <summary>
        /// Creates and lays out the controls. Every up-down runs from 0 to 255. The area up-downs
        /// are wired to the third channel's handlers, so those handlers also keep the area min at
        /// or below the area max.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.list_Colors = new System.Windows.Forms.ListBox();
            this.radio_RGB = new System.Windows.Forms.RadioButton();
            this.radio_HSL = new System.Windows.Forms.RadioButton();
            this.bt_Add_Color = new System.Windows.Forms.Button();
            this.bt_Del_Color = new System.Windows.Forms.Button();
            this.bt_Save = new System.Windows.Forms.Button();
            this.radio_Origin = new System.Windows.Forms.RadioButton();
            this.radio_ColorCoded = new System.Windows.Forms.RadioButton();
            this.bt_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label_R = new System.Windows.Forms.Label();
            this.label_G = new System.Windows.Forms.Label();
            this.label_B = new System.Windows.Forms.Label();
            this.nUD_Min1 = new System.Windows.Forms.NumericUpDown();
            this.nUD_Max1 = new System.Windows.Forms.NumericUpDown();
            this.nUD_Min2 = new System.Windows.Forms.NumericUpDown();
            this.nUD_Max2 = new System.Windows.Forms.NumericUpDown();
            this.nUD_Min3 = new System.Windows.Forms.NumericUpDown();
            this.nUD_Max3 = new System.Windows.Forms.NumericUpDown();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.Image_Update = new System.Windows.Forms.Timer(this.components);
            this.textBox_Name = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label_RGB = new System.Windows.Forms.Label();
            this.label_HSL = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.bt_C_Code = new System.Windows.Forms.Button();
            this.label_XY = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.nUD_Min_A = new System.Windows.Forms.NumericUpDown();
            this.nUD_Max_A = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Min1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Max1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Min2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Max2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Min3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Max3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Min_A)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Max_A)).BeginInit();
            base.SuspendLayout();
            this.list_Colors.FormattingEnabled = true;
            this.list_Colors.ItemHeight = 0x10;
            this.list_Colors.Location = new System.Drawing.Point(15, 510);
            this.list_Colors.Margin = new System.Windows.Forms.Padding(4);
            this.list_Colors.Name = "list_Colors";
            this.list_Colors.Size = new System.Drawing.Size(0xa9, 180);
            this.list_Colors.TabIndex = 1;
            this.list_Colors.SelectedIndexChanged += new System.EventHandler(this.list_Colors_SelectedIndexChanged);
            this.radio_RGB.AutoSize = true;
            this.radio_RGB.Checked = true;
            this.radio_RGB.Location = new System.Drawing.Point(0x4d, 0x16);
            this.radio_RGB.Margin = new System.Windows.Forms.Padding(4);
            this.radio_RGB.Name = "radio_RGB";
            this.radio_RGB.Size = new System.Drawing.Size(0x3f, 0x15);
            this.radio_RGB.TabIndex = 2;
            this.radio_RGB.TabStop = true;
            this.radio_RGB.Text = "RGB ";
            this.radio_RGB.UseVisualStyleBackColor = true;
            this.radio_RGB.CheckedChanged += new System.EventHandler(this.radio_RGB_CheckedChanged);
            this.radio_HSL.AutoSize = true;
            this.radio_HSL.Location = new System.Drawing.Point(8, 0x17);
            this.radio_HSL.Margin = new System.Windows.Forms.Padding(4);
            this.radio_HSL.Name = "radio_HSL";
            this.radio_HSL.Size = new System.Drawing.Size(0x38, 0x15);
            this.radio_HSL.TabIndex = 2;
            this.radio_HSL.TabStop = true;
            this.radio_HSL.Text = "HSL";
            this.radio_HSL.UseVisualStyleBackColor = true;
            this.radio_HSL.CheckedChanged += new System.EventHandler(this.radio_HSL_CheckedChanged);
            this.bt_Add_Color.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.bt_Add_Color.Location = new System.Drawing.Point(0x6f, 0x1df);
            this.bt_Add_Color.Margin = new System.Windows.Forms.Padding(4);
            this.bt_Add_Color.Name = "bt_Add_Color";
            this.bt_Add_Color.Size = new System.Drawing.Size(0x4b, 0x1c);
            this.bt_Add_Color.TabIndex = 3;
            this.bt_Add_Color.Text = "Add";
            this.bt_Add_Color.UseVisualStyleBackColor = true;
            this.bt_Add_Color.Click += new System.EventHandler(this.bt_Add_Color_Click);
            this.bt_Del_Color.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.bt_Del_Color.Location = new System.Drawing.Point(12, 0x1df);
            this.bt_Del_Color.Margin = new System.Windows.Forms.Padding(4);
            this.bt_Del_Color.Name = "bt_Del_Color";
            this.bt_Del_Color.Size = new System.Drawing.Size(0x4b, 0x1c);
            this.bt_Del_Color.TabIndex = 3;
            this.bt_Del_Color.Text = "Delete";
            this.bt_Del_Color.UseVisualStyleBackColor = true;
            this.bt_Del_Color.Click += new System.EventHandler(this.bt_Del_Color_Click);
            this.bt_Save.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.bt_Save.Location = new System.Drawing.Point(0x153, 0x28b);
            this.bt_Save.Margin = new System.Windows.Forms.Padding(4);
            this.bt_Save.Name = "bt_Save";
            this.bt_Save.Size = new System.Drawing.Size(0x5b, 0x27);
            this.bt_Save.TabIndex = 3;
            this.bt_Save.Text = "Save";
            this.bt_Save.UseVisualStyleBackColor = true;
            this.bt_Save.Click += new System.EventHandler(this.bt_Save_Click);
            this.radio_Origin.AutoSize = true;
            this.radio_Origin.Checked = true;
            this.radio_Origin.Location = new System.Drawing.Point(0x87, 20);
            this.radio_Origin.Margin = new System.Windows.Forms.Padding(4);
            this.radio_Origin.Name = "radio_Origin";
            this.radio_Origin.Size = new System.Drawing.Size(0x43, 0x15);
            this.radio_Origin.TabIndex = 2;
            this.radio_Origin.TabStop = true;
            this.radio_Origin.Text = "Origin";
            this.radio_Origin.UseVisualStyleBackColor = true;
            this.radio_ColorCoded.AutoSize = true;
            this.radio_ColorCoded.Location = new System.Drawing.Point(20, 20);
            this.radio_ColorCoded.Margin = new System.Windows.Forms.Padding(4);
            this.radio_ColorCoded.Name = "radio_ColorCoded";
            this.radio_ColorCoded.Size = new System.Drawing.Size(0x6b, 0x15);
            this.radio_ColorCoded.TabIndex = 2;
            this.radio_ColorCoded.Text = "Color Coded";
            this.radio_ColorCoded.UseVisualStyleBackColor = true;
            this.radio_ColorCoded.CheckedChanged += new System.EventHandler(this.radio_ColorCoded_CheckedChanged);
            this.bt_Cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.bt_Cancel.Location = new System.Drawing.Point(0xd1, 0x28b);
            this.bt_Cancel.Margin = new System.Windows.Forms.Padding(4);
            this.bt_Cancel.Name = "bt_Cancel";
            this.bt_Cancel.Size = new System.Drawing.Size(0x5b, 0x27);
            this.bt_Cancel.TabIndex = 3;
            this.bt_Cancel.Text = "Cancel";
            this.bt_Cancel.UseVisualStyleBackColor = true;
            this.bt_Cancel.Click += new System.EventHandler(this.bt_Cancel_Click);
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label1.Location = new System.Drawing.Point(0x107, 0x1fb);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0x26, 0x11);
            this.label1.TabIndex = 4;
            this.label1.Text = "Min ";
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label2.Location = new System.Drawing.Point(0x173, 0x1fb);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0x24, 0x11);
            this.label2.TabIndex = 4;
            this.label2.Text = "Max";
            this.label_R.AutoSize = true;
            this.label_R.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label_R.Location = new System.Drawing.Point(0xe4, 0x210);
            this.label_R.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_R.Name = "label_R";
            this.label_R.Size = new System.Drawing.Size(0x16, 20);
            this.label_R.TabIndex = 4;
            this.label_R.Text = "R";
            this.label_G.AutoSize = true;
            this.label_G.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label_G.Location = new System.Drawing.Point(0xe3, 0x22f);
            this.label_G.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_G.Name = "label_G";
            this.label_G.Size = new System.Drawing.Size(0x17, 20);
            this.label_G.TabIndex = 4;
            this.label_G.Text = "G";
            this.label_B.AutoSize = true;
            this.label_B.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label_B.Location = new System.Drawing.Point(0xe4, 0x24e);
            this.label_B.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_B.Name = "label_B";
            this.label_B.Size = new System.Drawing.Size(0x16, 20);
            this.label_B.TabIndex = 4;
            this.label_B.Text = "B";
            this.nUD_Min1.Location = new System.Drawing.Point(0xfb, 0x20e);
            this.nUD_Min1.Margin = new System.Windows.Forms.Padding(4);
            this.nUD_Min1.Maximum = new decimal(new int[] { 0xff, 0, 0, 0 });
            this.nUD_Min1.Name = "nUD_Min1";
            this.nUD_Min1.Size = new System.Drawing.Size(0x43, 0x16);
            this.nUD_Min1.TabIndex = 5;
            this.nUD_Min1.ValueChanged += new System.EventHandler(this.nUD_Min1_ValueChanged);
            this.nUD_Max1.Location = new System.Drawing.Point(0x160, 0x20e);
            this.nUD_Max1.Margin = new System.Windows.Forms.Padding(4);
            this.nUD_Max1.Maximum = new decimal(new int[] { 0xff, 0, 0, 0 });
            this.nUD_Max1.Name = "nUD_Max1";
            this.nUD_Max1.Size = new System.Drawing.Size(0x43, 0x16);
            this.nUD_Max1.TabIndex = 5;
            this.nUD_Max1.ValueChanged += new System.EventHandler(this.nUD_Max1_ValueChanged);
            this.nUD_Min2.Location = new System.Drawing.Point(0xfb, 0x22c);
            this.nUD_Min2.Margin = new System.Windows.Forms.Padding(4);
            this.nUD_Min2.Maximum = new decimal(new int[] { 0xff, 0, 0, 0 });
            this.nUD_Min2.Name = "nUD_Min2";
            this.nUD_Min2.Size = new System.Drawing.Size(0x43, 0x16);
            this.nUD_Min2.TabIndex = 5;
            this.nUD_Min2.ValueChanged += new System.EventHandler(this.nUD_Min2_ValueChanged);
            this.nUD_Max2.Location = new System.Drawing.Point(0x160, 0x22c);
            this.nUD_Max2.Margin = new System.Windows.Forms.Padding(4);
            this.nUD_Max2.Maximum = new decimal(new int[] { 0xff, 0, 0, 0 });
            this.nUD_Max2.Name = "nUD_Max2";
            this.nUD_Max2.Size = new System.Drawing.Size(0x43, 0x16);
            this.nUD_Max2.TabIndex = 5;
            this.nUD_Max2.ValueChanged += new System.EventHandler(this.nUD_Max2_ValueChanged);
            this.nUD_Min3.Location = new System.Drawing.Point(0xfb, 0x24b);
            this.nUD_Min3.Margin = new System.Windows.Forms.Padding(4);
            this.nUD_Min3.Maximum = new decimal(new int[] { 0xff, 0, 0, 0 });
            this.nUD_Min3.Name = "nUD_Min3";
            this.nUD_Min3.Size = new System.Drawing.Size(0x43, 0x16);
            this.nUD_Min3.TabIndex = 5;
            this.nUD_Min3.ValueChanged += new System.EventHandler(this.nUD_Min3_ValueChanged);
            this.nUD_Max3.Location = new System.Drawing.Point(0x160, 0x24b);
            this.nUD_Max3.Margin = new System.Windows.Forms.Padding(4);
            this.nUD_Max3.Maximum = new decimal(new int[] { 0xff, 0, 0, 0 });
            this.nUD_Max3.Name = "nUD_Max3";
            this.nUD_Max3.Size = new System.Drawing.Size(0x43, 0x16);
            this.nUD_Max3.TabIndex = 5;
            this.nUD_Max3.ValueChanged += new System.EventHandler(this.nUD_Max3_ValueChanged);
            this.pictureBox1.Location = new System.Drawing.Point(9, 0xac);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(0x1ab, 0x127);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            this.pictureBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseClick);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.Image_Update.Enabled = true;
            this.Image_Update.Tick += new System.EventHandler(this.Image_Update_Tick);
            this.textBox_Name.Location = new System.Drawing.Point(0x11c, 0x1db);
            this.textBox_Name.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_Name.Name = "textBox_Name";
            this.textBox_Name.Size = new System.Drawing.Size(0x84, 0x16);
            this.textBox_Name.TabIndex = 7;
            this.textBox_Name.TextChanged += new System.EventHandler(this.textBox_Name_TextChanged);
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label6.Location = new System.Drawing.Point(0xe0, 0x1df);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(0x31, 0x11);
            this.label6.TabIndex = 4;
            this.label6.Text = "Name";
            this.groupBox1.Controls.Add(this.radio_ColorCoded);
            this.groupBox1.Controls.Add(this.radio_Origin);
            this.groupBox1.Location = new System.Drawing.Point(9, 0x39);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(0xd3, 50);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Image Type";
            this.groupBox2.Controls.Add(this.radio_HSL);
            this.groupBox2.Controls.Add(this.radio_RGB);
            this.groupBox2.Location = new System.Drawing.Point(12, 7);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new System.Drawing.Size(0x99, 50);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Color Space";
            this.label_RGB.AutoSize = true;
            this.label_RGB.Font = new System.Drawing.Font("Times New Roman", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label_RGB.ForeColor = System.Drawing.Color.Navy;
            this.label_RGB.Location = new System.Drawing.Point(9, 0x6f);
            this.label_RGB.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_RGB.Name = "label_RGB";
            this.label_RGB.Size = new System.Drawing.Size(0xe0, 0x13);
            this.label_RGB.TabIndex = 4;
            this.label_RGB.Text = "RGB -- R:100, G:100, B:100 ";
            this.label_HSL.AutoSize = true;
            this.label_HSL.Font = new System.Drawing.Font("Times New Roman", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label_HSL.ForeColor = System.Drawing.Color.Navy;
            this.label_HSL.Location = new System.Drawing.Point(9, 0x84);
            this.label_HSL.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_HSL.Name = "label_HSL";
            this.label_HSL.Size = new System.Drawing.Size(0xd1, 0x13);
            this.label_HSL.TabIndex = 4;
            this.label_HSL.Text = "HSL -- H:100, S:100, L:100";
            this.pictureBox2.BackColor = System.Drawing.Color.FromArgb(0xc0, 0xc0, 0xff);
            this.pictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox2.Location = new System.Drawing.Point(0x108, 7);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(0xab, 0x9e);
            this.pictureBox2.TabIndex = 10;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox2_MouseMove);
            this.bt_C_Code.Location = new System.Drawing.Point(0xc3, 11);
            this.bt_C_Code.Margin = new System.Windows.Forms.Padding(4);
            this.bt_C_Code.Name = "bt_C_Code";
            this.bt_C_Code.Size = new System.Drawing.Size(0x35, 0x2c);
            this.bt_C_Code.TabIndex = 11;
            this.bt_C_Code.Text = "C";
            this.bt_C_Code.UseVisualStyleBackColor = true;
            this.bt_C_Code.Click += new System.EventHandler(this.bt_C_Code_Click);
            this.label_XY.AutoSize = true;
            this.label_XY.Font = new System.Drawing.Font("Times New Roman", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label_XY.ForeColor = System.Drawing.Color.Navy;
            this.label_XY.Location = new System.Drawing.Point(9, 150);
            this.label_XY.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_XY.Name = "label_XY";
            this.label_XY.Size = new System.Drawing.Size(0x70, 0x13);
            this.label_XY.TabIndex = 4;
            this.label_XY.Text = "(X:100,Y:100)";
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.label3.Location = new System.Drawing.Point(0xc4, 0x26c);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0x30, 20);
            this.label3.TabIndex = 4;
            this.label3.Text = "Area";
            this.nUD_Min_A.Location = new System.Drawing.Point(0xfb, 0x26a);
            this.nUD_Min_A.Margin = new System.Windows.Forms.Padding(4);
            this.nUD_Min_A.Maximum = new decimal(new int[] { 0xff, 0, 0, 0 });
            this.nUD_Min_A.Name = "nUD_Min_A";
            this.nUD_Min_A.Size = new System.Drawing.Size(0x43, 0x16);
            this.nUD_Min_A.TabIndex = 5;
            this.nUD_Min_A.ValueChanged += new System.EventHandler(this.nUD_Min3_ValueChanged);
            this.nUD_Max_A.Location = new System.Drawing.Point(0x160, 0x26a);
            this.nUD_Max_A.Margin = new System.Windows.Forms.Padding(4);
            this.nUD_Max_A.Maximum = new decimal(new int[] { 0xff, 0, 0, 0 });
            this.nUD_Max_A.Name = "nUD_Max_A";
            this.nUD_Max_A.Size = new System.Drawing.Size(0x43, 0x16);
            this.nUD_Max_A.TabIndex = 5;
            this.nUD_Max_A.ValueChanged += new System.EventHandler(this.nUD_Max3_ValueChanged);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(0x1bd, 690);
            base.Controls.Add(this.bt_C_Code);
            base.Controls.Add(this.pictureBox2);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.textBox_Name);
            base.Controls.Add(this.nUD_Max2);
            base.Controls.Add(this.nUD_Max_A);
            base.Controls.Add(this.nUD_Max3);
            base.Controls.Add(this.nUD_Min_A);
            base.Controls.Add(this.nUD_Min3);
            base.Controls.Add(this.nUD_Min2);
            base.Controls.Add(this.nUD_Max1);
            base.Controls.Add(this.nUD_Min1);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label_B);
            base.Controls.Add(this.label_G);
            base.Controls.Add(this.label_R);
            base.Controls.Add(this.label_XY);
            base.Controls.Add(this.label_HSL);
            base.Controls.Add(this.label_RGB);
            base.Controls.Add(this.label6);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.bt_Del_Color);
            base.Controls.Add(this.bt_Cancel);
            base.Controls.Add(this.bt_Save);
            base.Controls.Add(this.bt_Add_Color);
            base.Controls.Add(this.list_Colors);
            base.Controls.Add(this.pictureBox1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            base.Name = "ColorDefinationForm";
            this.Text = "Color Defination";
            base.TopMost = true;
            base.Load += new System.EventHandler(this.ColorDefinationForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Min1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Max1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Min2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Max2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Min3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Max3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Min_A)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUD_Max_A)).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void list_Colors_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.curColor = (ColorRange)this.list_Colors.SelectedItem;
            if (this.curColor != null)
            {
                // Suppresses the up-down handlers, because each one copies every control into
                // curColor. If it were not set, the first assignment would overwrite the rest of
                // the range with the previous range's values.
                this.bColors_Selected_Update = true;
                this.selected_idx = this.list_Colors.SelectedIndex;
                // Setting the name fires textBox_Name_TextChanged, which writes the same name back
                // into curColor and refreshes its list entry.
                this.textBox_Name.Text = this.curColor.Name;
                this.nUD_Min1.Value = this.curColor.Min1;
                this.nUD_Min2.Value = this.curColor.Min2;
                this.nUD_Min3.Value = this.curColor.Min3;
                this.nUD_Min_A.Value = this.curColor.AMin;
                this.nUD_Max1.Value = this.curColor.Max1;
                this.nUD_Max2.Value = this.curColor.Max2;
                this.nUD_Max3.Value = this.curColor.Max3;
                this.nUD_Max_A.Value = this.curColor.AMax;
                this.bColors_Selected_Update = false;
            }
        }

        private void nUD_Max1_ValueChanged(object sender, EventArgs e)
        {
            // If the new max falls below the min, the min is pulled down to it. That fires the
            // min's own handler, which finds the pair in order and updates the range. For example,
            // with min 100, lowering the max to 80 sets the min to 80.
            if (!this.bColors_Selected_Update)
            {
                if (this.nUD_Max1.Value < this.nUD_Min1.Value)
                {
                    this.nUD_Min1.Value = this.nUD_Max1.Value;
                }
                this.UpdateColorRange();
            }
        }

        private void nUD_Max2_ValueChanged(object sender, EventArgs e)
        {
            if (!this.bColors_Selected_Update)
            {
                if (this.nUD_Max2.Value < this.nUD_Min2.Value)
                {
                    this.nUD_Min2.Value = this.nUD_Max2.Value;
                }
                this.UpdateColorRange();
            }
        }

        private void nUD_Max3_ValueChanged(object sender, EventArgs e)
        {
            // Also keeps the area pair in order, because nUD_Max_A shares this handler.
            if (!this.bColors_Selected_Update)
            {
                if (this.nUD_Max3.Value < this.nUD_Min3.Value)
                {
                    this.nUD_Min3.Value = this.nUD_Max3.Value;
                }
                if (this.nUD_Max_A.Value < this.nUD_Min_A.Value)
                {
                    this.nUD_Min_A.Value = this.nUD_Max_A.Value;
                }
                this.UpdateColorRange();
            }
        }

        private void nUD_Min1_ValueChanged(object sender, EventArgs e)
        {
            if (!this.bColors_Selected_Update)
            {
                // If the new min rises above the max, the max is pushed up to it. The max's
                // handler then runs and updates the range again.
                if (this.nUD_Min1.Value > this.nUD_Max1.Value)
                {
                    this.nUD_Max1.Value = this.nUD_Min1.Value;
                }
                this.UpdateColorRange();
            }
        }

        private void nUD_Min2_ValueChanged(object sender, EventArgs e)
        {
            if (!this.bColors_Selected_Update)
            {
                if (this.nUD_Min2.Value > this.nUD_Max2.Value)
                {
                    this.nUD_Max2.Value = this.nUD_Min2.Value;
                }
                this.UpdateColorRange();
            }
        }

        private void nUD_Min3_ValueChanged(object sender, EventArgs e)
        {
            // Also reached from nUD_Min_A, so the area min is held at or below the area max here
            // as well.
            if (!this.bColors_Selected_Update)
            {
                if (this.nUD_Min3.Value > this.nUD_Max3.Value)
                {
                    this.nUD_Max3.Value = this.nUD_Min3.Value;
                }
                if (this.nUD_Min_A.Value > this.nUD_Max_A.Value)
                {
                    this.nUD_Max_A.Value = this.nUD_Min_A.Value;
                }
                this.UpdateColorRange();
            }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
        }

        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.pictureBox1.BackgroundImage != null)
            {
                // Shifts the click up and left by 8 so the 16x16 patch is centred on it, and
                // clamps the corner to 0..303 and 0..223 so the patch stays inside 320x240. A
                // click at (5,5) gives (0,0); one at (319,239) gives (303,223).
                int x = e.X - 8;
                int y = e.Y - 8;
                x = (x > 0x12f) ? 0x12f : ((x < 0) ? 0 : x);
                y = (y > 0xdf) ? 0xdf : ((y < 0) ? 0 : y);
                // The old patch is disposed only after the new one is shown, so the box never
                // points at a disposed bitmap.
                Image oldPatch = this.pictureBox2.BackgroundImage;
                this.pictureBox2.BackgroundImage = this.BMPCopy((Bitmap)this.pictureBox1.BackgroundImage, new Rectangle(x, y, 0x10, 0x10));
                if (oldPatch != null) oldPatch.Dispose();
            }
        }

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.pictureBox1.BackgroundImage != null)
            {
                // Clamps the pointer to 0..319 and 0..239 so that GetPixel stays inside a 320x240
                // frame.
                int x = (e.X > 0x13f) ? 0x13f : ((e.X < 0) ? 0 : e.X);
                int y = (e.Y > 0xef) ? 0xef : ((e.Y < 0) ? 0 : e.Y);
                Color pixel = ((Bitmap)this.pictureBox1.BackgroundImage).GetPixel(x, y);
                int H = 0;
                int S = 0;
                int I = 0;
                this.rob.RGB2HSI(pixel.R, pixel.G, pixel.B, ref H, ref S, ref I);
                this.label_RGB.Text = "RGB -- R:" + pixel.R.ToString() + ", G:" + pixel.G.ToString() + ", B:" + pixel.B.ToString();
                this.label_HSL.Text = "HSL -- H:" + H.ToString() + ", S:" + S.ToString() + ", L:" + I.ToString();
                // Y is flipped so the bottom row reads 0 and the top row reads 239.
                this.label_XY.Text = "(X:" + x.ToString() + ", Y:" + (0xef - y).ToString() + ");";
            }
        }

        private void pictureBox2_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.pictureBox2.BackgroundImage != null)
            {
                // The 16x16 patch is stretched over pictureBox2. Clamping to the box and scaling
                // by 16 over its size gives a patch pixel in 0..15.
                int x = (e.X >= this.pictureBox2.Width) ? this.pictureBox2.Width - 1 : ((e.X < 0) ? 0 : e.X);
                int y = (e.Y >= this.pictureBox2.Height) ? this.pictureBox2.Height - 1 : ((e.Y < 0) ? 0 : e.Y);
                // For example, with the 171-pixel width set at layout, x = 170 gives 170 * 16 /
                // 171 = 15, the last patch column.
                x = x * 16 / this.pictureBox2.Width;
                y = y * 16 / this.pictureBox2.Height;
                Color pixel = ((Bitmap)this.pictureBox2.BackgroundImage).GetPixel(x, y);
                int H = 0;
                int S = 0;
                int I = 0;
                this.rob.RGB2HSI(pixel.R, pixel.G, pixel.B, ref H, ref S, ref I);
                this.label_RGB.Text = "RGB -- R:" + pixel.R.ToString() + ", G:" + pixel.G.ToString() + ", B:" + pixel.B.ToString();
                this.label_HSL.Text = "HSL -- H:" + H.ToString() + ", S:" + S.ToString() + ", L:" + I.ToString();
            }
        }

        private void radio_ColorCoded_CheckedChanged(object sender, EventArgs e)
        {
            // Only this button is wired. It still fires when Origin is picked, because the two
            // buttons share a group and this one is then unchecked.
            this.rob.bColorCodedImage = this.radio_ColorCoded.Checked;
        }

        private void radio_HSL_CheckedChanged(object sender, EventArgs e)
        {
            // Switching space fires this handler and the RGB handler, so the update runs twice,
            // and both runs read radio_RGB.Checked.
            this.UpdateColorRange();
        }

        private void radio_RGB_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateColorRange();
        }

        private void textBox_Name_TextChanged(object sender, EventArgs e)
        {
            if (this.curColor != null)
            {
                this.curColor.Name = this.textBox_Name.Text;
                // Putting the same object back into its slot makes the list box show the new name.
                this.list_Colors.Items[this.selected_idx] = this.curColor;
            }
            this.list_Colors.Invalidate();
        }

        private void UpdateColorRange()
        {
            // Only the labels follow the colour space; the stored numbers are left unchanged.
            if (this.radio_RGB.Checked)
            {
                this.label_R.Text = "R";
                this.label_G.Text = "G";
                this.label_B.Text = "B";
                this.nUD_Min1.Maximum = 0xff;
                this.nUD_Max1.Maximum = 0xff;
            }
            else
            {
                this.label_R.Text = "H";
                this.label_G.Text = "S";
                this.label_B.Text = "L";
            }
            if (this.curColor != null)
            {
                this.curColor.Name = this.textBox_Name.Text;
                this.curColor.Min1 = (int)this.nUD_Min1.Value;
                this.curColor.Min2 = (int)this.nUD_Min2.Value;
                this.curColor.Min3 = (int)this.nUD_Min3.Value;
                this.curColor.AMin = (int)this.nUD_Min_A.Value;
                this.curColor.Max1 = (int)this.nUD_Max1.Value;
                this.curColor.Max2 = (int)this.nUD_Max2.Value;
                this.curColor.Max3 = (int)this.nUD_Max3.Value;
                this.curColor.AMax = (int)this.nUD_Max_A.Value;
            }
            // The colour space is stored on the robot, and the lookup table rebuilt, after every
            // accepted edit or colour-space switch, whether or not a range is selected.
            this.rob.bRGBColorSpace = this.radio_RGB.Checked;
            this.rob.InitLookupTable();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CS.Base.Doc;
using CS.Base.RobotDesign;

namespace RED_StateMachine
{
    /// <summary>
    /// The AI editor: the C source of a team's AI for the category and robot design, next to the
    /// design's sensor list (the indexes of sensors[] in CsBotAI.h). It opens on the given source,
    /// else on the saved one, else on the template's sample; Save writes it to the AI template
    /// folder as MyAI.c, to be built with the header there.
    /// </summary>
    public class RED_StateMachineForm : Form
    {
        public const string SourceName = "MyAI.c";
        public const string SampleName = "SampleAI.c";

        readonly TextBox textSource = new TextBox();
        readonly Label labelStatus = new Label();

        public RED_StateMachineForm(string aiString, string rdiFile, CSCategory category, CsBotType botType)
        {
            string design = "";
            if (!string.IsNullOrEmpty(rdiFile))
                design = Path.IsPathRooted(rdiFile) ? rdiFile : CSF.GetFullFile(rdiFile, CSFolder.CsRescueRoot);

            Text = "AI Editor --- " + category + ", " + botType + " robot" + (design.Length > 0 ? " (" + Path.GetFileName(design) + ")" : "");
            ClientSize = new Size(860, 600);

            textSource.Multiline = true;
            textSource.AcceptsTab = true;
            textSource.AcceptsReturn = true;
            textSource.WordWrap = false;
            textSource.ScrollBars = ScrollBars.Both;
            textSource.Font = new Font(FontFamily.GenericMonospace, 9f);
            textSource.Location = new Point(10, 10);
            textSource.Size = new Size(620, 540);
            textSource.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textSource.Text = OpeningSource(aiString).Replace("\r\n", "\n").Replace("\n", "\r\n");

            ListBox sensors = new ListBox();
            sensors.Location = new Point(640, 10);
            sensors.Size = new Size(210, 540);
            sensors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            List<RE_Component> list = RE_Interface.Load(design).GetSensors();
            for (int i = 0; i < list.Count; i++) sensors.Items.Add("sensors[" + i + "]  " + list[i].Name1);

            Button save = new Button { Text = "Save", Location = new Point(10, 560), Size = new Size(80, 28) };
            save.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            save.Click += delegate { Save(); };
            Button close = new Button { Text = "Close", Location = new Point(100, 560), Size = new Size(80, 28), DialogResult = DialogResult.Cancel };
            close.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            labelStatus.Location = new Point(190, 566);
            labelStatus.Size = new Size(660, 20);
            labelStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Controls.Add(textSource);
            Controls.Add(sensors);
            Controls.Add(save);
            Controls.Add(close);
            Controls.Add(labelStatus);
            CancelButton = close;
        }

        /// <summary>The AI template folder, User/Rescue/CSR_AI.</summary>
        public static string TemplateFolder
        {
            get { return Path.Combine(Path.Combine(CSF.Get(CSFolder.Doc), "Rescue"), "CSR_AI"); }
        }

        static string OpeningSource(string aiString)
        {
            if (!string.IsNullOrEmpty(aiString)) return aiString;
            string saved = Path.Combine(TemplateFolder, SourceName);
            if (File.Exists(saved)) return File.ReadAllText(saved);
            string sample = Path.Combine(TemplateFolder, SampleName);
            return File.Exists(sample) ? File.ReadAllText(sample) : "";
        }

        void Save()
        {
            string file = Path.Combine(TemplateFolder, SourceName);
            try
            {
                File.WriteAllText(file, textSource.Text.Replace("\r\n", "\n"));
                labelStatus.Text = "Saved to " + file;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>The picture of a component: blank placeholder art of the sensor panel's size.</summary>
        public static Bitmap GetComponentImage(int component)
        {
            return new Bitmap(24, 24);
        }
    }
}

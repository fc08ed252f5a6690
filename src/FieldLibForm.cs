using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml.Serialization;
using CS.Base.Doc;

namespace CS.Rescue.Map
{
    /// <summary>
    /// The field library: the map archives in the map folder and, for the chosen one, the scene
    /// objects its Field.fd describes (mesh file, show time and how often both worlds place it).
    /// </summary>
    public class FieldLibForm : Form
    {
        readonly ListBox maps = new ListBox { Left = 10, Top = 10, Width = 200, Height = 240 };
        readonly ListBox objects = new ListBox { Left = 220, Top = 10, Width = 300, Height = 240 };
        readonly Button close = new Button { Text = "Close", Left = 445, Top = 260, DialogResult = DialogResult.OK };

        public FieldLibForm()
        {
            Text = "Field Library";
            ClientSize = new System.Drawing.Size(530, 295);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            Controls.AddRange(new Control[] { maps, objects, close });
            AcceptButton = CancelButton = close;

            string folder = MapFolder;
            if (Directory.Exists(folder))
            {
                string[] files = Directory.GetFiles(folder, "*.zip");
                Array.Sort(files, StringComparer.OrdinalIgnoreCase);
                foreach (string file in files)
                    maps.Items.Add(Path.GetFileName(file));
            }
            maps.SelectedIndexChanged += delegate { ShowObjects(); };
            if (maps.Items.Count > 0) maps.SelectedIndex = 0;
        }

        static string MapFolder
        {
            get { return CSF.GetFullFile(@"Rescue\Map\", CSFolder.Doc); }
        }

        void ShowObjects()
        {
            objects.Items.Clear();
            try
            {
                VirtualEnv ve = null;
                using (ZipArchive zip = ZipFile.OpenRead(MapFolder + maps.SelectedItem))
                    foreach (ZipArchiveEntry entry in zip.Entries)
                        if (entry.FullName.Replace('\\', '/') == "Design/Field.fd")
                            using (Stream stream = entry.Open())
                                ve = (VirtualEnv)new XmlSerializer(typeof(VirtualEnv)).Deserialize(stream);
                if (ve == null)
                {
                    objects.Items.Add("No Design/Field.fd");
                    return;
                }
                for (int id = 0; id < ve.Objects.Count; id++)
                {
                    EnvObjDesp eod = ve.Objects[id];
                    int placed = ve.World1.FieldObjects.FindAll(f => f.ObjType == FieldObjectType.Entity && f.ObjID == id).Count
                        + ve.World2.FieldObjects.FindAll(f => f.ObjType == FieldObjectType.Entity && f.ObjID == id).Count;
                    objects.Items.Add(id + ": " + eod.FileName + "  shown " + eod.AppearTime + "-" + eod.DisappearTime
                        + " s  placed " + placed);
                }
            }
            catch (Exception ex)
            {
                objects.Items.Add(ex.Message);
            }
        }
    }
}

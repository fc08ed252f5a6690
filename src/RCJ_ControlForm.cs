/*
 * Sets up the rescue simulation when the form loads and keeps its sensor panel current.
 * RCJ_ControlForm_Load reads the platform configuration into sys_config. It then unpacks the map
 * archive and builds two fields plus their mesh objects, inserting the floor, speaker, view
 * updater, robots and moving agents into the simulation engine. Finally it runs
 * UpdateGUI_forFormLoad, which builds sensorCC through LoadConditionPanel. UpdateSensorValueToGUI
 * later copies the selected robot's readings into sensorCC by index and repaints the panel.
 * sys_config and the allEntities collection are shared by every step, so the order inside
 * RCJ_ControlForm_Load matters.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Diagnostics;
using System.Threading;

using System.Xml.Serialization;

using Microsoft.Dss.Core;
using Microsoft.Dss.Core.Attributes;
using Microsoft.Ccr.Adapters.WinForms;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.ServiceModel.DsspServiceBase;
using Microsoft.Ccr.Core;

using submgr = Microsoft.Dss.Services.SubscriptionManager;

using Microsoft.Robotics.Simulation;
using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Robotics.Simulation.Physics;

using Microsoft.Robotics.PhysicalModel;

using CS.Rescue.Map;
using CS.Rescue.Lib;

using RED_StateMachine;
using CS.Archive;
using CS.Base.Doc;
using CS.Base.RobotDesign;
using CS.Base.ZigbeeCOM;
using CS.Rescue.Properties;


namespace CS.Rescue
{
    public partial class RCJ_ControlForm : Form
    {
        #region Sensor Conditions

        /// <summary>
        /// Replaces the layout computed in LoadConditionPanel with fixed bar positions for the
        /// active category. It assumes exactly 14 entries in component order, so index 3 is always
        /// the first red bar. Entries with bSteadyColor keep one colour, while indexes 3-8 get red,
        /// lime and blue fills. In SEC the first three rows sit 16 pixels apart (y 30, 46, 62).
        /// </summary>
        private void ResetSensorsBarPoses()
        {
            #region SEC
            if (sys_config.Category == CSCategory.SEC)
            {
                // With any other number of sensors, the row layout from LoadConditionPanel is kept
                // unchanged.
                if (sensorCC.Count != 14) return;
                sensorCC[0].BarPos = new Point(64, 30); sensorCC[0].bSteadyColor = true;
                sensorCC[1].BarPos = new Point(64, 46); sensorCC[1].bSteadyColor = true;
                sensorCC[2].BarPos = new Point(64, 62); sensorCC[2].bSteadyColor = true;

                sensorCC[3].BarPos = new Point(64, 97); sensorCC[3].FillColor = Color.Red; sensorCC[3].TextBrush = Brushes.Red;
                sensorCC[4].BarPos = new Point(64, 113); sensorCC[4].FillColor = Color.Lime; sensorCC[4].TextBrush = Brushes.Lime;
                sensorCC[5].BarPos = new Point(64, 129); sensorCC[5].FillColor = Color.Blue; sensorCC[5].TextBrush = Brushes.Blue;

                sensorCC[6].BarPos = new Point(64, 152); sensorCC[6].FillColor = Color.Red; sensorCC[6].TextBrush = Brushes.Red;
                sensorCC[7].BarPos = new Point(64, 168); sensorCC[7].FillColor = Color.Lime; sensorCC[7].TextBrush = Brushes.Lime;
                sensorCC[8].BarPos = new Point(64, 184); sensorCC[8].FillColor = Color.Blue; sensorCC[8].TextBrush = Brushes.Blue;

                sensorCC[9].BarPos = new Point(64, 221); sensorCC[9].bSteadyColor = true;
                sensorCC[10].BarPos = new Point(64, 237); sensorCC[10].bSteadyColor = true;
                // Only index 11 is hidden for SEC. The other categories below hide indexes 9, 10
                // and 11.
                sensorCC[11].Enable = false;

                sensorCC[12].BarPos = new Point(64, 267); sensorCC[12].bSteadyColor = true;
                sensorCC[13].BarPos = new Point(64, 297); sensorCC[13].bSteadyColor = true;

            }
            #endregion
            else
            #region Others
            {
                // Non-SEC categories use the same 14-entry rule but wider spacing, about 17 to 18
                // pixels per row.
                if (sensorCC.Count != 14) return;
                sensorCC[0].BarPos = new Point(64, 33); sensorCC[0].bSteadyColor = true;
                sensorCC[1].BarPos = new Point(64, 51); sensorCC[1].bSteadyColor = true;
                sensorCC[2].BarPos = new Point(64, 69); sensorCC[2].bSteadyColor = true;

                sensorCC[3].BarPos = new Point(64, 111); sensorCC[3].FillColor = Color.Red; sensorCC[3].TextBrush = Brushes.Red;
                sensorCC[4].BarPos = new Point(64, 128); sensorCC[4].FillColor = Color.Lime; sensorCC[4].TextBrush = Brushes.Lime;
                sensorCC[5].BarPos = new Point(64, 146); sensorCC[5].FillColor = Color.Blue; sensorCC[5].TextBrush = Brushes.Blue;

                sensorCC[6].BarPos = new Point(64, 172); sensorCC[6].FillColor = Color.Red; sensorCC[6].TextBrush = Brushes.Red;
                sensorCC[7].BarPos = new Point(64, 190); sensorCC[7].FillColor = Color.Lime; sensorCC[7].TextBrush = Brushes.Lime;
                sensorCC[8].BarPos = new Point(64, 208); sensorCC[8].FillColor = Color.Blue; sensorCC[8].TextBrush = Brushes.Blue;

                sensorCC[9].Enable = false;
                sensorCC[10].Enable = false;
                sensorCC[11].Enable = false;

                sensorCC[12].BarPos = new Point(64, 248); sensorCC[12].bSteadyColor = true;
                sensorCC[13].BarPos = new Point(64, 287); sensorCC[13].bSteadyColor = true;
            }
            #endregion
        }

        // 載入偵測項目的GUI條件
        private void LoadConditionPanel()
        {
            // Clearing first keeps a reload from appending a second set. Each early return below
            // leaves the list empty, and the value copiers then skip any reading whose length
            // differs from zero.
            sensorCC.Clear();
            // Check the robot component
            RE_Interface re_i = new RE_Interface();
            // If the selected robot matches neither type name, the freshly constructed interface
            // goes through the component check below.
            if (allEntities.SelectedRobot == null) return;
            // The type is matched by a substring of its full name, so any type whose name contains
            // this text takes the cast.
            if (allEntities.SelectedRobot.GetType().ToString().Contains("DIY_WheelWithArm_RobotEntity"))
                re_i = ((DIY_WheelWithArm_RobotEntity)allEntities.SelectedRobot).Get_RE_Interface();

            else if (allEntities.SelectedRobot.GetType().ToString().Contains("WheelBot_Real"))
                re_i = ((WheelBot_Real)allEntities.SelectedRobot).Get_RE_Interface();

            // NO Component on robot
            if(re_i == null || re_i.Components == null || re_i.Components.Count == 0)
                return;

            // count numbers the visible rows, step is the row height in pixels and ytop is the top
            // margin.
            int count = 0;
            int step = 24;
            int ytop = 10;

            // Example: the third visible sensor (count 2) gets its image at y = 10 + 2*24 = 58.
            // Under PRI it gets y = 10 + 2*28 = 66; its label and bar sit 4 pixels lower.
            if (sys_config.Category == CSCategory.PRI) step = 28;


            // Component enum values 25 through 52 are probed in ascending order. That order fixes
            // each sensor's index in sensorCC, which the value copiers match one-to-one against
            // the robot's data array.
            for (int i = 25; i < 53; i++)
            {
                // 取得機器人上的感測器
                RE_Component comp = DIY_Helper.FindComponent(re_i, (COMPONENT_ENUM)i);

                if (comp != null)
                {
                    SensorDrawingInfo sci = new SensorDrawingInfo();
                    // A component picture file on disk takes precedence over the built-in image
                    // looked up by component number.
                    if (File.Exists(comp.PictureFile)) sci.Img = new Bitmap(comp.PictureFile);
                    else sci.Img = RED_StateMachine.RED_StateMachineForm.GetComponentImage((int)comp.Component);

                    sci.ImgPos = new System.Drawing.Point(16, ytop + count * step);
                    sci.labelPos = new System.Drawing.Point(48, ytop + 4 + count * step);
                    sci.SensorName = comp.Name1;
                    sci.Min = comp.Min; sci.Max = comp.Max;
                    // The bar's x of 131 applies only when ResetSensorsBarPoses returns early.
                    // With 14 sensors it is moved to x 64.
                    sci.BarPos = new Point(131, ytop + 4 + count * step);
                    sci.DrawType = SensorDrawingType.ProgressBar;

                    // For PRI and BNR, Position_X and Position_Y are added but disabled. They do not
                    // advance count, so the next visible sensor takes their row.
                    if(
                        ( sys_config.Category == CSCategory.PRI || sys_config.Category == CSCategory.BNR ) 
                        &&  
                        ( i == (int)COMPONENT_ENUM.Position_X || i == (int)COMPONENT_ENUM.Position_Y ) 
                    )
                        sci.Enable = false;
                    else
                        count++;

                    // Disabled entries are still added, so list indexes stay aligned with the
                    // robot's sensor data.
                    sensorCC.Add(sci);
                }
            }

            // Must run after the list is complete, because it checks the final count of 14.
            ResetSensorsBarPoses();
        }
        #endregion

        ///////////////////////////////////////
        // Competition Panel

        private void UpdateCompetitionPanelControls()
        {
            switch (GameInfo.game_state)
            {
                case GameState.Ready:
                    break;
                case GameState.World1:
                case GameState.World2:
                    break;
                case GameState.Pause:
                    break;
            }
        }

        ////////////////////////////////////////////
        // Robot Entity

        // 開啟外部程式
        private string ShellRun(string Application, string Argument, string WorkingDirectory)
        {
            // Any exception while starting or reading the process is shown in a message box and
            // its message is returned. A caller therefore receives text in both cases.
            try
            {
                Process myApp = new Process();
                myApp.StartInfo.FileName = Application;
                myApp.StartInfo.Arguments = Argument;
                // Redirecting standard output and error requires UseShellExecute to be false.
                myApp.StartInfo.UseShellExecute = false;
                myApp.StartInfo.RedirectStandardOutput = true;
                myApp.StartInfo.RedirectStandardError = true;
                myApp.StartInfo.WorkingDirectory = WorkingDirectory;
                myApp.Start();

                // Both streams are read to the end before WaitForExit, standard output on its own
                // task so that neither pipe fills while the other is read; the call returns only
                // after the program has closed its output. The returned text holds all error
                // output first, then all standard output.
                var output = myApp.StandardOutput.ReadToEndAsync();
                string RetVal = myApp.StandardError.ReadToEnd() + output.Result;
                myApp.WaitForExit();
                myApp.Dispose();

                return RetVal;
            }
            catch (Exception ex)
            {
                // The same text shown to the user becomes the return value.
                MessageBox.Show(ex.Message);
                return ex.Message;
            }
        }

        #region Load Field File

        /// <summary>
        /// Empties target_dir but keeps the directory itself. A missing directory is a no-op, and
        /// the first failing delete shows a message and leaves the remaining entries in place.
        /// </summary>
        private static void DeleteDirectory(string target_dir)
        {
            try
            {
                if (Directory.Exists(target_dir) == false)
                {
                    return;
                }

                DirectoryInfo di = new DirectoryInfo(target_dir);

                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }

                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    // true deletes each subdirectory with everything beneath it.
                    dir.Delete(true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Unpacks the configured archive from Rescue\Map\ into Pri\ for PRI, or into Sec\ for
        /// every other category, and records both paths. Unlike LoadFields_M2016, it neither clears
        /// Design\ first nor reads any field.
        /// </summary>
        private void LoadFieldFile()
        {
            string FolderPathA = CSF.Get(CSFolder.Doc) + @"Rescue\Map\";

            if (sys_config.Category == CSCategory.PRI)
            {
                // The archive path is built from the base Map folder before FolderPathA is
                // reassigned to the category folder.
                Map_ArchiveFile = FolderPathA + sys_config.fieldFile.FileName;
                FolderPathA = CSF.Get(CSFolder.Doc) + @"Rescue\Map\Pri\";
                Map_RootDir = FolderPathA;
                CS.Archive.Archive.LoadFolder(FolderPathA, Map_ArchiveFile);
            }
            else
            {
                Map_ArchiveFile = FolderPathA + sys_config.fieldFile.FileName;
                FolderPathA = CSF.Get(CSFolder.Doc) + @"Rescue\Map\Sec\";
                Map_RootDir = FolderPathA;
                CS.Archive.Archive.LoadFolder(FolderPathA, Map_ArchiveFile);
            }
        }


        /// <summary>
        /// Builds both fields from the map archive in a fixed sequence: clear Design\, extract,
        /// pause, deserialize Field.fd into _VE, then create each FieldDesigner with its bitmaps
        /// and gems. After that it inserts mesh entities for both worlds, then the speaker and view
        /// updater. RCJ_ControlForm_Load relies on allEntities.ViewUpdater and EnObjs being set
        /// here.
        /// </summary>
        private void LoadFields_M2016()
        {
            // Load File
            string FolderPathA = CSF.Get(CSFolder.Doc) + @"Rescue\Map\";

            if (sys_config.Category == CSCategory.PRI)
            {
                Map_ArchiveFile = FolderPathA + sys_config.fieldFile.FileName;
                FolderPathA = CSF.Get(CSFolder.Doc) + @"Rescue\Map\Pri\";
                Map_RootDir = FolderPathA;

                // Clearing Design\ before extraction keeps files from a previously loaded archive
                // from mixing with the new one.
                DeleteDirectory(FolderPathA + @"Design\");
                CS.Archive.Archive.LoadFolder(FolderPathA, Map_ArchiveFile);

                FolderPathA = FolderPathA + @"Design\";
                Map_DesignDir = FolderPathA;
            }
            else
            {
                Map_ArchiveFile = FolderPathA + sys_config.fieldFile.FileName;
                FolderPathA = CSF.Get(CSFolder.Doc) + @"Rescue\Map\Sec\";
                Map_RootDir = FolderPathA;

                DeleteDirectory(FolderPathA + @"Design\");
                CS.Archive.Archive.LoadFolder(FolderPathA, Map_ArchiveFile);

                FolderPathA = FolderPathA + @"Design\";
                Map_DesignDir = FolderPathA;
            }
            // A fixed 200 ms pause separates the archive extraction from the first read of the
            // extracted Field.fd.
            System.Threading.Thread.Sleep(200);

            Map_MapFile = FolderPathA + @"Field.fd";
            // _VE holds both worlds. World1 and World2 are passed by reference to the field
            // loaders and then read again for their field objects.
            _VE = ObjectXMLSerializer<VirtualEnv>.Load(Map_MapFile);


            // FIELD 1
            allEntities.Field1 = new FieldDesigner();

            allEntities.Field1.field_info.BackGroundPic = FolderPathA + @"FieldA\Background.bmp";
            // The background is read through a copy, so Background.bmp is not held open when a
            // later load deletes Design\.
            allEntities.FieldMap1 = LoadBitmapUnlocked(allEntities.Field1.field_info.BackGroundPic);


            // BNR is loaded with the same flag as SEC. Only PRI, or any other category, passes
            // false.
            bool bSEC = sys_config.Category == CSCategory.SEC || sys_config.Category == CSCategory.BNR;
            allEntities.Field1.LoadField2016(ref _VE.World1, bSEC);

            // Field1 sits at the origin and Field2 at z = 10. Objects of World2 are shifted by
            // Field2's position further below.
            allEntities.Field1.Position = new Vector3(0f, 0f, 0f);
            allEntities.Field1.ID = 1;
            Add_TreasureHuntField(allEntities.Field1);

            allEntities.Field1.InitFieldMapInfo(FolderPathA + @"FieldA\ObjectBox.bmp", FolderPathA + @"FieldA\Trap.bmp", FolderPathA + @"FieldA\SpecialZone.bmp", FolderPathA + @"FieldA\SwampLand.bmp", FolderPathA + @"FieldA\Obstacle.bmp");



            #region Gems
            LoadGems(allEntities.Field1);
            #endregion

            // FIELD 2
            allEntities.Field2 = new FieldDesigner();

            allEntities.Field2.field_info.BackGroundPic = FolderPathA + @"FieldB\Background.bmp";
            allEntities.FieldMap2 = LoadBitmapUnlocked(allEntities.Field2.field_info.BackGroundPic);

            allEntities.Field2.LoadField2016(ref _VE.World2, bSEC);
            allEntities.Field2.Position = new Vector3(0f, 0f, 10f);
            allEntities.Field2.ID = 2;
            allEntities.CurField = allEntities.Field1;
            Add_TreasureHuntField(allEntities.Field2);

            allEntities.Field2.InitFieldMapInfo(FolderPathA + @"FieldB\ObjectBox.bmp", FolderPathA + @"FieldB\Trap.bmp", FolderPathA + @"FieldB\SpecialZone.bmp", FolderPathA + @"FieldB\SwampLand.bmp", FolderPathA + @"FieldB\Obstacle.bmp");


            #region Gems

            LoadGems(allEntities.Field2);

            #endregion

            // The obstacle bitmap paths for both fields are stored in form fields as well as
            // passed to InitFieldMapInfo above.
            Map_ObstacleBMP_A = FolderPathA + @"FieldA\Obstacle.bmp";
            Map_ObstacleBMP_B = FolderPathA + @"FieldB\Obstacle.bmp";

            allEntities.CurField = allEntities.Field1;
            PB_FieldMap.BackgroundImage = allEntities.FieldMap1;
            PB_FieldMap.BackgroundImageLayout = ImageLayout.Stretch;


            #region EnObjs
            allEntities.EnObjs = new List<RE_TriAngleMeshEntity>();

            // Only objects of type Entity become meshes, loaded from Design\Entity\. CX maps to X,
            // CV to height Y and CY to Z, and World1 objects are used unshifted.
            foreach (FieldObject fo in _VE.World1.FieldObjects)
            {
                if (fo.ObjType == FieldObjectType.Entity)
                {
                    string MeshFilename = FolderPathA + @"Entity\" + _VE.GetObjFN(fo.ObjID);
                    RE_TriAngleMeshEntity envObjEnt = new RE_TriAngleMeshEntity(
                        new Vector3(fo.CX, fo.CV, fo.CY),
                        MeshFilename, null);
                    envObjEnt.Rotation = new Microsoft.Xna.Framework.Vector3(fo.rX, fo.Rot, fo.rZ);

                    // Each object gets a new Guid on every load, so the entity name "EO_<guid>"
                    // differs between loads. MyID links the FieldObject to its entity.
                    fo.MyID = Guid.NewGuid();
                    envObjEnt.State.Name = "EO_" + fo.MyID.ToString();
                    //set hide or show time
                    EnvObjDesp eod = _VE.GetObjDesp(fo.ObjID);
                    envObjEnt.SetShowTime(eod.AppearTime, eod.DisappearTime);

                    SimulationEngine.GlobalInstancePort.Insert(envObjEnt);

                    allEntities.EnObjs.Add(envObjEnt);
                }

            }

            foreach (FieldObject fo in _VE.World2.FieldObjects)
            {
                if (fo.ObjType == FieldObjectType.Entity)
                {
                    string MeshFilename = FolderPathA + @"Entity\" + _VE.GetObjFN(fo.ObjID);
                    // Example: a World2 object with CX 1 and CY 2 is placed at (1, CV, 12),
                    // because Field2 sits at z = 10.
                    RE_TriAngleMeshEntity envObjEnt = new RE_TriAngleMeshEntity(
                        new Vector3(fo.CX + allEntities.Field2.Position.X, fo.CV, fo.CY + allEntities.Field2.Position.Z),
                        MeshFilename, null);
                    envObjEnt.Rotation = new Microsoft.Xna.Framework.Vector3(fo.rX, fo.Rot, fo.rZ);

                    fo.MyID = Guid.NewGuid();
                    envObjEnt.State.Name = "EO_" + fo.MyID.ToString();
                    //set hide or show time
                    EnvObjDesp eod = _VE.GetObjDesp(fo.ObjID);
                    envObjEnt.SetShowTime(eod.AppearTime, eod.DisappearTime);

                    SimulationEngine.GlobalInstancePort.Insert(envObjEnt);

                    allEntities.EnObjs.Add(envObjEnt);
                }
            }
            #endregion
            #region Speaker

            RE_Speaker speaker = new RE_Speaker();
            speaker.State.Name = "Speaker";
            allEntities.Player = speaker;
            // The speaker is started before it is inserted into the simulation engine.
            speaker.Start();
            SimulationEngine.GlobalInstancePort.Insert(allEntities.Player);


            #endregion
            #region ViewUpdater
            // RCJ_ControlForm_Load sets WorldCount on this entity right after the field load, so
            // this must run first.
            allEntities.ViewUpdater = new ViewUpdateEntity();
            allEntities.ViewUpdater.State.Name = "ViewUpdater";
            SimulationEngine.GlobalInstancePort.Insert(allEntities.ViewUpdater);
            #endregion

        }

        #endregion
        /// <summary>
        /// Create a Bitmap from the specified file leaving the file unlocked.
        /// </summary>
        /// <param name="file_name">The path to the file</param>
        /// <returns>A copy of the bitmap, with the file unlocked</returns>
        private Bitmap LoadBitmapUnlocked(string file_name)
        {
            // new Bitmap(bitmap) copies the pixels into a bitmap not tied to the file. The using
            // block then disposes the original, releasing the file.
            using (Bitmap bitmap = new Bitmap(file_name))
            {
                return new Bitmap(bitmap);
            }
        }

        // Load Form
        /// <summary>
        /// 每次“重新載入程式”後，要更新GUI
        /// </summary>
        private void UpdateGUI_forFormLoad()
        {
            // Runs after every reload. The virtual blue robot is selected before
            // LoadConditionPanel, so the sensor panel is built from that robot's components. Click
            // handlers are reused by calling them with null arguments.
            SelectRobot(allEntities.Virtual_Blue);
            UpdateRobotButtons();
            lb_ControlPanel_Click(null, null);
            LoadConditionPanel();


            // PRI disables both real-robot buttons and the CoSpace game label. For SEC only the
            // sensor panel background changes.
            if (sys_config.Category == CSCategory.PRI)
            {
                PB_RealBlue.Enabled = false;
                PB_RealRed.Enabled = false;
                lb_GameCoSpace.Enabled = false;
            }
            else
            {
                if (sys_config.Category == CSCategory.SEC)
                    pB_Sensors.BackgroundImage = Resources.RS_MGUI_Sensors;
            }

            lb_GameVirtual_Click(null, null);

            //Set Map
            pB_MapCtl_Click(null, null);

            // The map labels remain only for BNR. Elsewhere they are hidden and the map moves 20
            // pixels left into their space.
            if (sys_config.Category != CSCategory.BNR)
            {
                label_Map_Camera.Visible = false;
                label_Map_Map.Visible = false;
                label_Map_Edit.Visible = false;
                PB_FieldMap.Location -= new Size(20, 0);
            }
        }

        /// <summary>
        /// 播出音效
        /// </summary>
        /// <param name="sound"></param>
        private void PlaySound(string sound)
        {

            // Sound files are resolved under Rescue\Media\ in the document folder.
            // SoundPlayer.Play returns without waiting for playback to end.
            string FolderPathA = CSF.Get(CSFolder.Doc) + @"Rescue\Media\";
            System.Media.SoundPlayer sp = new System.Media.SoundPlayer(FolderPathA + sound);
            sp.Play();
        }

        // add Moving Obj
        private void Add_IAgent()
        {
            // Creates sys_config.MovingObjectInWorld2 agents in Field2; PRI returns before
            // anything is created. ves starts with the two virtual robots, and each new agent is
            // appended. After the loop, SetMovingObjs gives every agent the full list, which
            // includes the robots, all agents and itself.
            if (sys_config.Category == CSCategory.PRI)
                return;

            List<VisualEntity> ves = new List<VisualEntity>();
            ves.Add(allEntities.Virtual_Blue); ves.Add(allEntities.Virtual_Red);


            allEntities.IAgents = new List<IAgent>();

            if (sys_config.Category != CSCategory.PRI)
            {
                for (int i = 0; i < sys_config.MovingObjectInWorld2; i++)
                {
                    IAgent ia = new IAgent(CSF.Get(CSFolder.Doc) + @"Rescue\Robot\Agent.obj", allEntities.Field2, ves);
                    ia.State.Name = "IAgent-" + i;
                    SimulationEngine.GlobalInstancePort.Insert(ia);
                    allEntities.IAgents.Add(ia);
                    ves.Add(ia);
                }

                foreach (IAgent ia in allEntities.IAgents)
                {
                    ia.SetMovingObjs(ves);
                }
            }
        }

        // 載入視窗
        private void RCJ_ControlForm_Load(object sender, EventArgs e)
        {
            // When the two keys differ, a shutdown message is posted to eventsPort and the form
            // closes before any setup runs.
            if (YourKey.Equals(MyKey) == false)
            {
                OmMyShutDown sd = new OmMyShutDown();
                eventsPort.Post(sd);
                this.Close();
                return;
            }

            // CSF is initialised before the configuration form and before any CSF.Get path used
            // later in this method.
            CSF.Init("Rescue 2018", "User", 1);
            PlatformSlectionForm psf = new PlatformSlectionForm(false);
            sys_config = psf.GetConfig();

            if (sys_config == null)
            {
                MessageBox.Show("System Configration Error!");
                OmMyShutDown sd = new OmMyShutDown();
                eventsPort.Post(sd);
                this.Close();
                return;
            }
            // Without the remembered setting, the selection dialog is shown and the configuration
            // is read again. A null result from either read posts a shutdown and closes the form.
            if (!sys_config.bRememberMe)
            {
                psf.ShowDialog();
                sys_config = psf.GetConfig();
                if (sys_config == null)
                {
                    MessageBox.Show("System Configration Error!");
                    OmMyShutDown sd = new OmMyShutDown();
                    eventsPort.Post(sd);
                    this.Close();
                    return;
                }
            }

            #region 專業使用者需輸入密碼
            // The password is asked for the configuration that the form finally runs with.
            if (sys_config.User == RSUserType.Professional)
            {
                PasswordForm pwf = new PasswordForm();
                pwf.ShowDialog();
                // A password that is not accepted demotes the user to Player. CSF is
                // re-initialised in both cases once the user is Professional.
                if (!pwf.bOK) sys_config.User = RSUserType.Player;
                CSF.Init("PWU 2018", "User", 1);
            } 
            #endregion

            #region Debug專用：方便測試的比賽時間
            // Competition durations from the configuration replace the GameInfo values only when
            // the configuration asks for it.
            if (sys_config.bSetCompetitionDuration)
            {
                GameInfo.CompetitionDuration_CS = sys_config.CompetitionDuration_CS;
                GameInfo.CompetitionDuration_CS_Diff = sys_config.CompetitionDuration_CS_Diff;
                GameInfo.CompetitionDuration_VR = sys_config.CompetitionDuration_VR;
            } 
            #endregion

            #region 設定搖桿的搖感遙控器
            // Check Game Pad, Sticks, Force Feedback devices
            game_controlers.SearchGameSticks();

            // The joystick picture is first drawn with both axes at 0.
            UpdateJoystickAxes(picJoystickA, 0, 0);
            #endregion

            // 加入場地
            BoxShapeProperties floorProperties = new BoxShapeProperties(1000.0f, new Pose(new Vector3(0.0f, 0.0f, 0.0f)), new Vector3(100.0f, 0.02f, 100.0f));
            // The floor box measures 100 by 0.02 by 100 with mass 1000, and it is lowered slightly
            // by its entity offset of 0.009.
            floorProperties.DiffuseColor = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
            SingleShapeEntity Forest = new SingleShapeEntity(new BoxShape(floorProperties), new Vector3(0f, 0.009f, 0f));

            Forest.State.Assets.DefaultTexture = "Rescue\\snow.jpg";
            Forest.MeshScale = new Vector3(1f, 1f, 1f);
            // The Kinematic flag keeps the physics engine from moving the floor.
            Forest.State.Flags = EntitySimulationModifiers.Kinematic;
            Forest.State.Name = "Forest";

            SimulationEngine.GlobalInstancePort.Insert(Forest);


            #region Load Field
            // Both map versions keep their fields in the same archive, so both are loaded here;
            // the steps below that use allEntities.ViewUpdater, EnObjs and the fields depend on
            // this load. Bath maps can also be edited (Ctrl+F10, Ctrl+F11).
            if (sys_config.MapVersion == MapVersion.P2016 || sys_config.MapVersion == MapVersion.Bath)
            {
                LoadFields_M2016();
            } 
            #endregion

            // 加入場景管理器
            if (sys_config.Category != CSCategory.PRI)
                allEntities.ViewUpdater.WorldCount = 2;
            else
                allEntities.ViewUpdater.WorldCount = 1;

            // 加入機器人
            if (sys_config.BotType == CsBotType.DIY)
            {
                // DIY and non-DIY bot types use different builders. Both teams start at robot A's
                // configured position and rotation in field 1.
                AddCsBot_VirtualBlue(GameInfo.BlueTeam.RobA.PosInFld1, GameInfo.BlueTeam.RobA.RotInFld1);
                AddCsBot_VirtualRed(GameInfo.RedTeam.RobA.PosInFld1, GameInfo.RedTeam.RobA.RotInFld1);
            }
            else
            {

                AddCsBot_BNR_VirtualBlue(GameInfo.BlueTeam.RobA.PosInFld1, GameInfo.BlueTeam.RobA.RotInFld1);
                AddCsBot_BNR_VirtualRed(GameInfo.RedTeam.RobA.PosInFld1, GameInfo.RedTeam.RobA.RotInFld1);
                
            }

            
            // Real robots are created into the allEntities fields through ref.
            AddRobot_Real(ref allEntities.Real_Blue, "Real Blue");
            AddRobot_Real(ref allEntities.Real_Red, "Real Red");

            // Agents must come after the virtual robots, because Add_IAgent places both robots in
            // the agents' moving-object list.
            Add_IAgent();


            // All Ready
            Enter_Ready();
            // bLoaded is set after all entities exist and before the GUI refresh below.
            bLoaded = true;

            UpdateGUI_forFormLoad();

            // ShowUI
            scoreForm = new ScoreBoardForm();
            scoreForm.Show();


            #region 告知機器人所屬定位系統的類型，以便判斷是否交換座標系
            // The robots receive the category as an integer.
            allEntities.Virtual_Blue.CS_Cat = (int)sys_config.Category;
            allEntities.Virtual_Red.CS_Cat = (int)sys_config.Category;
            #endregion

            // Check my com port
            Thread ComThread = new Thread(UpdateComInfo);
            // As a background thread, the endless polling loop does not keep the process running
            // once the foreground threads end.
            ComThread.IsBackground = true;
            ComThread.Start();

            #region 救災賽的機器人會收到NSL拋來的對方位置與本方基地位置：需要交叉設定
            // Each virtual robot is given the other as its opponent, in both directions.
            allEntities.Virtual_Blue.SetOpponentRob(allEntities.Virtual_Red);
            allEntities.Virtual_Red.SetOpponentRob(allEntities.Virtual_Blue);
            #endregion


            #region 設定有謎題的場景物體的機器人參考
            // Every field mesh entity receives references to both virtual robots.
            foreach (RE_TriAngleMeshEntity envObj
                    in allEntities.EnObjs)
                envObj.SetRobots(allEntities.Virtual_Blue, allEntities.Virtual_Red); 
            #endregion

            // Opponent information is updated for both robots in every category except PRI.
            if (sys_config.Category != CSCategory.PRI)
            {
                allEntities.Virtual_Blue.SetUpdateInfo_ForOppoRob(true);
                allEntities.Virtual_Red.SetUpdateInfo_ForOppoRob(true);
            }
        }


        /// <summary>
        /// Refreshes COM port information once per second with no exit condition. It runs on the
        /// background thread started in RCJ_ControlForm_Load.
        /// </summary>
        private void UpdateComInfo()
        {
            while (true)
            {
                
                COMPortInfo.Update_COMPortsInfo();

                Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// 改變模擬器中所使用的偵測條件
        /// </summary>
        /// <param name="robot"></param>
        private void UpdateSensorValueGUI_Virtual(DIY_WheelWithArm_RobotEntity robot)
        {
            // Copies the robot's readings into sensorCC by index. Nothing changes when GetData
            // fails or when the array length differs from the panel's entry count.
            if (robot == null) return;

            int[] com_sensors;
            if (robot.GetData(out com_sensors) == false)
                return;

            if (com_sensors.Length != sensorCC.Count)
                return;

            for (int i = 0; i < sensorCC.Count; i++)
            {
                sensorCC[i].Value = com_sensors[i];
            }
        }

        /// <summary>
        /// 改變真實機器人所使用的偵測條件
        /// </summary>
        /// <param name="robot"></param>
        /// <param name="rob_col"> 1:Blue/2:Red</param>
        private void UpdateSensorValueGUI_Real(WheelBot_Real robot, int rob_col)
        {
            // Follows the same rules as the virtual copier: a failed read or a length mismatch
            // leaves every bar value unchanged.
            if (robot == null) return;

            int[] com_sensors;
            if (robot.GetData(out com_sensors) == false)
                return;

            if (com_sensors.Length != sensorCC.Count)
                return;

            for (int i = 0; i < sensorCC.Count; i++)
            {
                sensorCC[i].Value = com_sensors[i];
            }
        }

        /// <summary>
        /// The virtual branch requires an exact type match with Virtual_Blue's type. The real
        /// branch matches by type name. Both checks run independently.
        /// </summary>
        private void UpdateSensorValueToGUI()
        {
            if (allEntities.SelectedRobot != null)
            {
                // Virtual Blue
                if (allEntities.SelectedRobot.GetType() == allEntities.Virtual_Blue.GetType())
                {
                    DIY_WheelWithArm_RobotEntity robot = (DIY_WheelWithArm_RobotEntity)allEntities.SelectedRobot;
                    UpdateSensorValueGUI_Virtual(robot);
                }

                // Real Robot
                if (allEntities.SelectedRobot.GetType().ToString().Contains("WheelBot_Real"))
                {
                    WheelBot_Real robot = (WheelBot_Real)allEntities.SelectedRobot;
                    UpdateSensorValueGUI_Real(robot, 1);
                }
            }

            // The panel is invalidated even when no value changed, so it is always repainted.
            pB_Sensors.Invalidate();
        }

        /// <summary>
        /// 使用全局變數AllEntities：藉此可以判定偵測用的在場景中是否偵測到Gem
        /// </summary>
        /// <param name="FoundObject"></param>
        /// <returns></returns>
        // Indicates that if a robot hits an object
        private bool DoesRobotFindObject(Microsoft.Xna.Framework.Vector3 left_CS, Microsoft.Xna.Framework.Vector3 Right_CS, out AIGemInfo FoundObject)
        {
            // Finds the gem closest to either sensor point in the ground plane and returns true
            // when that distance is below 0.06. FoundObject is the nearest gem even when false is
            // returned. With no gems it stays a new AIGemInfo and dis stays 1000.
            FoundObject = new AIGemInfo();

            // Indicates that if a robot hits an object
            Microsoft.Xna.Framework.Vector3 left = new Microsoft.Xna.Framework.Vector3(left_CS.X, 0, left_CS.Z);
            // Y is zeroed for both sensor points and for each gem, so height never affects the
            // distance.
            Microsoft.Xna.Framework.Vector3 Right = new Microsoft.Xna.Framework.Vector3(Right_CS.X, 0, Right_CS.Z);

            // Indicates that if a robot find objects
            float dis = 1000;
            foreach (AIGemInfo gemInfo in All_AIGems)
            {
                Microsoft.Xna.Framework.Vector3 SensedObjectPos1 = gemInfo.gem.Position; SensedObjectPos1.Y = 0;

                float dist1 = Microsoft.Xna.Framework.Vector3.Distance(Right, SensedObjectPos1);
                float dist2 = Microsoft.Xna.Framework.Vector3.Distance(left, SensedObjectPos1);
                // Keeps the nearer of the two sensor distances. Example: sensors at (0,0,0) and
                // (0.1,0,0) with a gem at (0.05,0.3,0.03) give about 0.0583 for both, which is
                // below 0.06, so the gem counts as found.
                dist2 = dist2 > dist1 ? dist1 : dist2;

                if (dis > dist2)
                {
                    FoundObject = gemInfo;
                    dis = dist2;
                }
            }

            if (dis < 0.06)
                return true;
            else return false;
        }
    }
}

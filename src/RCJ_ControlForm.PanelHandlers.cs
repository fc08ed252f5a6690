/*
 * Event handlers for the rescue control window, built around two pieces of shared state: GameInfo
 * (world, game type, game state, team quit flags) and allEntities.SelectedRobot. Button, key and
 * mouse handlers change that state and then redraw the UI. Each selection path runs SelectRobot
 * first, then UpdateRobotButtons, which ends in UpdateMapBKImage, so highlights and the map
 * picture always follow the new selection. The arrow keys drive the selected robot while a key is
 * held, and KeyUp stops it. The map and sensor panels collapse and expand relative to a layout
 * recorded on the first resize. A developer-only shortcut writes the simulated scene objects back
 * into the map file and its archive.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using Microsoft.Xna.Framework;

using Microsoft.Ccr.Core;

using Microsoft.Robotics.Simulation;
using Microsoft.Robotics.Simulation.Engine;


using submgr = Microsoft.Dss.Services.SubscriptionManager;

using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;

using CS.Rescue;
using CS.Rescue.Lib;

using CS.Base;
using CS.Base.Doc;

using CS.Rescue.Map;

using CS.Archive;
using RED_StateMachine;
using CS.Base.ZigbeeCOM;

namespace CS.Rescue
{
    public partial class RCJ_ControlForm : System.Windows.Forms.Form
    {
        #region Blue
        private void lb_Blue_Quit_Click(object sender, System.EventArgs e)
        {
            // Buttons and map picture are refreshed after quitting because UpdateMapBKImage clears
            // the map once the selected virtual robot's team has quit.
            QuitBlue();
            UpdateButtons();
            UpdateMapBKImage();
        }
        #endregion

        #region Red

        private void lb_Red_Quit_Click(object sender, System.EventArgs e)
        {
            QuitRed();
            UpdateButtons();
            UpdateMapBKImage();
        }
        #endregion

        #region Game World
        private void lb_WorldA_Click(object sender, System.EventArgs e)
        {
            // Clicking the world already in use does nothing.
            if (GameInfo.World != GameWorld.World1)
            {
                GameInfo.World = GameWorld.World1;
                SelectWorld();
                UpdateButtons();
            }
            else return;
        }

        private void lb_WorldB_Click(object sender, System.EventArgs e)
        {
            // Unlike the world A handler, re-clicking the current world still refreshes the
            // buttons, which lets the CoSpace handler below call this just for its side effects.
            if (GameInfo.World != GameWorld.World2)
            {
                GameInfo.World = GameWorld.World2;
                SelectWorld();
                UpdateButtons();
            }
            else
                UpdateButtons();
        }
        #endregion

        #region Game Type
        private void lb_GameVirtual_Click(object sender, System.EventArgs e)
        {
            GameInfo.bCoSpaceGame = false;
            UpdateButtons();

            allEntities.Virtual_Blue.SetUpdateOppoSMS(CSF.bSuperTeam);
            allEntities.Virtual_Red.SetUpdateOppoSMS(CSF.bSuperTeam);
        }

        private void lb_GameCoSpace_Click(object sender, System.EventArgs e)
        {
            GameInfo.bCoSpaceGame = true;
            // A CoSpace game always switches to world B through the world B click handler, which
            // also refreshes the buttons.
            lb_WorldB_Click(null, null);

            allEntities.Virtual_Blue.SetUpdateOppoSMS(CSF.bSuperTeam);
            allEntities.Virtual_Red.SetUpdateOppoSMS(CSF.bSuperTeam);
        }
        #endregion

        private void lb_GamePenalty_Click(object sender, System.EventArgs e)
        {
            // The dialog is modal, so its two flags are read only after it closes; blue and red
            // penalties are applied independently, so both, one or neither may apply.
            PenaltyForm dlg = new PenaltyForm();

            dlg.ShowDialog();

            if (dlg.bBlueA) Penalty_Blue();
            if (dlg.bRedA) Penalty_Red();

            UpdateButtons();
        }

        /// <summary>
        /// Copies the live poses of the simulated scene objects back into _VE and then regenerates
        /// the obstacle bitmaps from it.
        /// </summary>
        private void UpdateVirtualEnv()
        {
            // Save entities' postures
            foreach (FieldObject fo in _VE.World1.FieldObjects)
            {
                // Only scene objects are synced; each one is matched to an entity named "EO_" plus
                // its id, and the first match wins.
                if (fo.ObjType != FieldObjectType.SceneObject) continue;
                string name = "EO_" + fo.MyID;
                foreach (TriangleMeshEnvironmentEntity eo in allEntities.EnObjs)
                {
                    if (!name.Equals(eo.State.Name)) continue;

                    // The simulator is Y-up, so X and Z become the map plane (CX, CY) and the
                    // entity's Y becomes CV.
                    fo.CX = eo.Position.X;
                    fo.CY = eo.Position.Z;
                    fo.CV = eo.Position.Y;

                    fo.rX = eo.Rotation.X;
                    fo.rZ = eo.Rotation.Z;
                    fo.Rot = eo.Rotation.Y;
                    // Rotation is normalised to 0..360, e.g. -90 is stored as 270.
                    if (fo.Rot < 0) fo.Rot += 360;

                    break;
                }
            }
            foreach (FieldObject fo in _VE.World2.FieldObjects)
            {
                if (fo.ObjType != FieldObjectType.SceneObject) continue;
                string name = "EO_" + fo.MyID;
                foreach (TriangleMeshEnvironmentEntity eo in allEntities.EnObjs)
                {
                    if (!name.Equals(eo.State.Name)) continue;

                    // World 2 objects are stored relative to Field2's position, so the saved
                    // layout does not depend on where that field sits in the scene.
                    fo.CX = eo.Position.X - allEntities.Field2.Position.X;
                    fo.CY = eo.Position.Z - allEntities.Field2.Position.Z;
                    fo.CV = eo.Position.Y - allEntities.Field2.Position.Y;

                    fo.rX = eo.Rotation.X;
                    fo.rZ = eo.Rotation.Z;
                    fo.Rot = eo.Rotation.Y;
                    if (fo.Rot < 0) fo.Rot += 360;

                    break;
                }
            }

            ObjToBMP otb = new ObjToBMP();
            // Runs after both loops so the bitmaps reflect the poses just written.
            otb.SaveObstacleBMP(Map_DesignDir + @"Entity\", _VE, Map_ObstacleBMP_A, Map_ObstacleBMP_B);
        }

        private void RCJ_ControlForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                bt_Help_Click(null, null);
            }

            // Developer save: only for the Developer user on the Bath map version. After a Yes,
            // poses are synced, the whole environment is serialized to the map file, and the
            // design folder is archived.
            if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.F10 && sys_config.User == RSUserType.Developer && sys_config.MapVersion == MapVersion.Bath)
            {
                DialogResult dr = MessageBox.Show("Update CoSpace Field?", "CoSpace Field", MessageBoxButtons.YesNo);

                if (dr == DialogResult.No) return;

                UpdateVirtualEnv();

                ObjectXMLSerializer<VirtualEnv>.Save(_VE, Map_MapFile);

                // The exclusion list is cleared first so entries from earlier uses of Archive do
                // not carry over; only .bos and .bin files are left out of this archive.
                Archive.Archive.ExcludeFiles.Clear();
                Archive.Archive.ExcludeFiles.Add(".bos");
                Archive.Archive.ExcludeFiles.Add(".bin");
                Archive.Archive.SaveFolder(Map_RootDir, "Design", Map_ArchiveFile);
            }

            if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.F11 && sys_config.User == RSUserType.Developer && sys_config.MapVersion == MapVersion.Bath)
            {
                FieldLibForm dlg = new FieldLibForm();
                dlg.ShowDialog();
            }

            if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.S)
            {
                PlatformSlectionForm dlg = new PlatformSlectionForm(true);
                dlg.Show();
            }

            if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.V)
            {
                MessageBox.Show("Rescue CoSpace VER:4.1.3 15-DEC-2020");
            }

            #region Arrow keys
            // Arrow keys set wheel speeds on the selected robot. Forward and back use equal speeds
            // of 3, turns use opposite signs of 1 to spin in place. Any robot whose runtime type
            // is not the virtual blue robot's type is cast to WheelBot_Real.
            if (e.KeyCode == Keys.Up)
            {
                if (allEntities.SelectedRobot.GetType() == allEntities.Virtual_Blue.GetType())
                    ((DIY_WheelWithArm_RobotEntity)allEntities.SelectedRobot).SetSpeed(+3, +3);
                else
                    ((WheelBot_Real)allEntities.SelectedRobot).SetSpeed(3, 3);
            }

            if (e.KeyCode == Keys.Down)
            {
                if (allEntities.SelectedRobot.GetType() == allEntities.Virtual_Blue.GetType())
                    ((DIY_WheelWithArm_RobotEntity)allEntities.SelectedRobot).SetSpeed(-3, -3);
                else
                    ((WheelBot_Real)allEntities.SelectedRobot).SetSpeed(-3, -3);
            }

            if (e.KeyCode == Keys.Right)
            {
                if (allEntities.SelectedRobot.GetType() == allEntities.Virtual_Blue.GetType())
                    ((DIY_WheelWithArm_RobotEntity)allEntities.SelectedRobot).SetSpeed(+1, -1);
                else
                    ((WheelBot_Real)allEntities.SelectedRobot).SetSpeed(1, -1);
            }

            if (e.KeyCode == Keys.Left)
            {
                if (allEntities.SelectedRobot.GetType() == allEntities.Virtual_Blue.GetType())
                    ((DIY_WheelWithArm_RobotEntity)allEntities.SelectedRobot).SetSpeed(-1, +1);
                else
                    ((WheelBot_Real)allEntities.SelectedRobot).SetSpeed(-1, 1);
            }
            #endregion
        }

        /// <summary>
        /// Switches to the competition layout; the bControlPanel guard makes a repeat click do
        /// nothing. The practice controls (joystick, AI buttons) are hidden, reset and penalty are
        /// shown, and the game-type buttons and background depend on bSuperTeam.
        /// </summary>
        private void lb_CompetitionPanel_Click(object sender, System.EventArgs e)
        {
            if (!bControlPanel) return;
            bControlPanel = false;

            lb_CompetitionPanel.ForeColor = System.Drawing.Color.FromArgb(89, 255, 73);
            lb_CompetitionPanel.BackColor = System.Drawing.Color.Gray;
            lb_PracricePanel.ForeColor = System.Drawing.Color.White;
            lb_PracricePanel.BackColor = System.Drawing.Color.FromArgb(80, 80, 80);

            picJoystickA.Visible = false;
            pB_AI.Visible = false;
            pB_AIDebug.Visible = false;

            pB_GameReset.Visible = true;
            lb_GamePenalty.Visible = true;
            if (CS.Base.Doc.CSF.bSuperTeam)
            {
                lb_GameCoSpace.Visible = true;
                lb_GameVirtual.Visible = true;
                panel_Game.BackgroundImage = Properties.Resources.Rescue_UI_ControlBG_SupT;
            }
            else
            {
                lb_GameCoSpace.Visible = false;
                lb_GameVirtual.Visible = false;
                panel_Game.BackgroundImage = Properties.Resources.Rescue_UI_ControlBGB;
            }

            // The practice layout places these buttons at different x offsets, so each panel
            // switch moves them.
            pB_GamePlay.Location = new System.Drawing.Point(12, 93);
            pB_GamePause.Location = new System.Drawing.Point(52, 93);
            pB_GameStop.Location = new System.Drawing.Point(97, 93);

            panel_Game.Invalidate();
        }

        /// <summary>
        /// Mirror of the competition handler: shows the practice controls, hides all
        /// game-management buttons, and restores the practice positions and background.
        /// </summary>
        private void lb_ControlPanel_Click(object sender, System.EventArgs e)
        {
            if (bControlPanel) return;
            bControlPanel = true;

            lb_PracricePanel.ForeColor = System.Drawing.Color.FromArgb(89, 255, 73);
            lb_PracricePanel.BackColor = System.Drawing.Color.Gray;
            lb_CompetitionPanel.ForeColor = System.Drawing.Color.White;
            lb_CompetitionPanel.BackColor = System.Drawing.Color.FromArgb(80, 80, 80);

            picJoystickA.Visible = true;
            pB_AI.Visible = true;
            pB_AIDebug.Visible = true;

            pB_GameReset.Visible = false;
            lb_GameCoSpace.Visible = false;
            lb_GamePenalty.Visible = false;
            lb_GameVirtual.Visible = false;

            pB_GamePlay.Location = new System.Drawing.Point(5, 93);
            pB_GamePause.Location = new System.Drawing.Point(40, 93);
            pB_GameStop.Location = new System.Drawing.Point(80, 93);

            panel_Game.BackgroundImage = Properties.Resources.Rescue_UI_ControlBGA;
            panel_Game.Invalidate();
        }

        private void pB_MapCtl_Click(object sender, System.EventArgs e)
        {
            // After the panels are resized, an expanded map in the Professional category re-runs
            // the current tab's handler so its labels and picture are reapplied.
            bMapPanelExpanded = !bMapPanelExpanded;
            UpdateMapSensorPanel();

            if (bMapPanelExpanded && sys_config.Category == CSCategory.Professional)
            {
                if (bShowCSRCamera) label_Map_Camera_Click(null, null);
                else label_Map_Map_Click(null, null);
            }
        }

        /// <summary>
        /// Places the selected virtual robot at the clicked spot on the field map. Nothing happens
        /// if the platform is not activated, the camera view is shown, no map is drawn, or that
        /// robot's team has quit.
        /// </summary>
        private void PB_FieldMap_MouseClick(object sender, MouseEventArgs e)
        {
            if(!CSF.IsActivated()){
                MessageBox.Show("Please active your platfrom to enable this function");
                return;
            }

            if (bShowCSRCamera) return;

            if (PB_FieldMap.BackgroundImage == null) return;

            FieldDesigner fd = allEntities.CurField;

            Vector3 pos = new Vector3();

            // Pixel coordinates become field coordinates about the field centre, with both axes
            // negated. For example, on a 200-pixel-wide map a click at x=150 gives -(0.75-0.5) =
            // -0.25 times the field's X dimension.
            pos.X = -((float)e.X / (float)PB_FieldMap.Width - 0.5f) * fd.field_info.Dimension.X;
            pos.Z = -((float)e.Y / (float)PB_FieldMap.Height - 0.5f) * fd.field_info.Dimension.Y;
            // The robot is lifted slightly above the floor; rotation is reset to zero.
            pos.Y = 0.06f;

            Vector3 shift = new Vector3(allEntities.CurField.Position.X, 0.0f, allEntities.CurField.Position.Z);
            Vector3 rot = new Vector3(0, 0, 0);

            if (allEntities.SelectedRobot == allEntities.Virtual_Blue)
            {
                if (GameInfo.BlueTeam.bQuit) return;
                // The requested point is adjusted by the field so the robot does not land on the
                // opponent's position. The field offset is then added, because the map coordinates
                // are local to the current field.
                pos = fd.FindNearestPoint_ForPlacing(pos, GetOppoRobotPos(RobotID.Blue1));
                allEntities.Virtual_Blue.SetPose(pos + shift, rot);
                return;
            }

            if (allEntities.SelectedRobot == allEntities.Virtual_Red)
            {
                if (GameInfo.RedTeam.bQuit) return;
                pos = fd.FindNearestPoint_ForPlacing(pos, GetOppoRobotPos(RobotID.Red1));
                allEntities.Virtual_Red.SetPose(pos + shift, rot);
                return;
            }
        }

        /// <summary>
        /// Decides what the map box shows: nothing for a real robot or a quit team, nothing during
        /// play or pause while the selected robot A is out of the game, otherwise the bitmap of the
        /// field the view is on.
        /// </summary>
        private void UpdateMapBKImage()
        {
            if (allEntities.SelectedRobot == allEntities.Real_Red || allEntities.SelectedRobot == allEntities.Real_Blue ||
                allEntities.SelectedRobot == allEntities.Virtual_Blue && GameInfo.BlueTeam.bQuit ||
                allEntities.SelectedRobot == allEntities.Virtual_Red && GameInfo.RedTeam.bQuit)
            {
                PB_FieldMap.BackgroundImage = null;
                return;
            }

            if ((GameInfo.game_state == GameState.World1 || GameInfo.game_state == GameState.World2) || GameInfo.game_state == GameState.Pause )
            {
                if (allEntities.SelectedRobot == allEntities.Virtual_Blue && GameInfo.BlueTeam.RobA.bInGame == false)
                {
                    PB_FieldMap.BackgroundImage = null;
                    return;
                }

                if (allEntities.SelectedRobot == allEntities.Virtual_Red && GameInfo.RedTeam.RobA.bInGame == false)
                {
                    PB_FieldMap.BackgroundImage = null;
                    return;
                }
            }

            // FieldID 1 shows FieldMap1; any other id falls back to FieldMap2.
            if (allEntities.ViewUpdater.FieldID == 1) PB_FieldMap.BackgroundImage = allEntities.FieldMap1;
            else PB_FieldMap.BackgroundImage = allEntities.FieldMap2;
        }

        /// <summary>
        /// Lays out the map and sensor panels and the form height from the two expanded flags. A
        /// collapsed panel becomes a 211x18 title strip and the form shrinks by the removed height.
        /// </summary>
        private void UpdateMapSensorPanel()
        {
            // The first call records the current layout as the full-size one, and every later
            // layout is computed from these saved values.
            if (bFirstUpdateMapSensorPanel)
            {
                MapPanel_Location = panel_Map.Location;
                MapPanel_Size = panel_Map.Size;
                SensorPanel_Location = panel_Sensors.Location;
                SensorPanel_Size = panel_Sensors.Size;
                RCJ_ControlFormSize = this.Size;

                bFirstUpdateMapSensorPanel = false;
            }

            panel_Map.Location = MapPanel_Location;
            if (bMapPanelExpanded)
            {
                pB_MapCtl.BackgroundImage = Properties.Resources.zoom_out_hightlight;

                panel_Map.Size = MapPanel_Size;
                panel_Sensors.Location = SensorPanel_Location;

                if (bSensorPanelExpanded)
                {
                    pB_SensorsCtl.BackgroundImage = Properties.Resources.zoom_out_hightlight;

                    panel_Sensors.Size = SensorPanel_Size;
                    Size = RCJ_ControlFormSize;
                }
                else
                {
                    pB_SensorsCtl.BackgroundImage = Properties.Resources.zoom_in_normal;

                    panel_Sensors.Size = new System.Drawing.Size(211, 18);
                    // For example, with a 150-pixel sensor panel the form becomes 132 pixels
                    // shorter.
                    Size = RCJ_ControlFormSize - new Size(0, SensorPanel_Size.Height - 18);
                }
            }
            else
            {
                pB_MapCtl.BackgroundImage = Properties.Resources.zoom_in_normal;

                panel_Map.Size = new System.Drawing.Size(211, 18);

                // With the map collapsed, the sensor panel moves up to sit 18 pixels below the map
                // strip.
                panel_Sensors.Location = MapPanel_Location + new Size(0, 18);
                if (bSensorPanelExpanded)
                {
                    pB_SensorsCtl.BackgroundImage = Properties.Resources.zoom_out_hightlight;

                    panel_Sensors.Size = SensorPanel_Size;
                    Size = RCJ_ControlFormSize - new Size(0, MapPanel_Size.Height - 18);
                }
                else
                {
                    pB_SensorsCtl.BackgroundImage = Properties.Resources.zoom_in_normal;

                    panel_Sensors.Size = new System.Drawing.Size(211, 18);
                    // Both collapsed: the form shrinks by the two panel heights minus 28. For
                    // example, map 250 and sensors 150 remove 372 pixels.
                    Size = RCJ_ControlFormSize - new Size(0, MapPanel_Size.Height + SensorPanel_Size.Height - 28);
                }
            }
        }

        private void pB_SensorsCtl_Click(object sender, System.EventArgs e)
        {
            bSensorPanelExpanded = !bSensorPanelExpanded;

            UpdateMapSensorPanel();
        }

        /// <summary>
        /// Draws each enabled progress-bar sensor as a 46x7 bar with its value to the right; other
        /// draw types are skipped.
        /// </summary>
        private void pB_Sensors_Paint(object sender, PaintEventArgs e)
        {
            if (sensorCC.Count <= 0) return;

            Font myFont = new Font("Arial Black", 9f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);

            for (int i = 0; i < sensorCC.Count; i++)
            {
                SensorDrawingInfo sdi = sensorCC[i];
                if (!sdi.Enable) continue;

                int max_width = 46;
                if (sdi.DrawType == SensorDrawingType.ProgressBar)
                {
                    int value = sdi.Value;

                    // A quit team's robots show 0, whether real or virtual.
                    if (GameInfo.BlueTeam.bQuit && (allEntities.SelectedRobot == allEntities.Real_Blue || allEntities.SelectedRobot == allEntities.Virtual_Blue)) value = 0;
                    if (GameInfo.RedTeam.bQuit && (allEntities.SelectedRobot == allEntities.Virtual_Red || allEntities.SelectedRobot == allEntities.Real_Red)) value = 0;

                    e.Graphics.FillRectangle(Brushes.Gray, new Rectangle(sdi.BarPos, new Size(max_width, 7)));

                    // The value maps to a 0..1 fraction of the Min..Max range and is clamped. With
                    // Min 0, Max 100 and value 25, the fraction is 0.25 and the filled width is
                    // (int)11.5 = 11.
                    float percent = (float)(value - sdi.Min) / (float)(sdi.Max - sdi.Min);
                    percent = percent < 0 ? 0 : percent;
                    percent = percent > 1 ? 1 : percent;

                    if (sdi.bSteadyColor) using (SolidBrush fill = new SolidBrush(sdi.FillColor)) e.Graphics.FillRectangle(fill, new Rectangle(sdi.BarPos, new Size((int)(max_width * percent), 7)));
                    else
                    {
                        // Without steady colour, the fill colour darkens with the fraction; for
                        // example (200,100,0) at 0.25 becomes (50,25,0).
                        Color color = Color.FromArgb((int)(sdi.FillColor.R * percent), (int)(sdi.FillColor.G * percent), (int)(sdi.FillColor.B * percent));
                        using (SolidBrush fill = new SolidBrush(color)) e.Graphics.FillRectangle(fill, new Rectangle(sdi.BarPos, new Size((int)(max_width * percent), 7)));
                    }
                    // The text's x offset shrinks by 4 per digit, so "25" is drawn 52 pixels right
                    // of the bar's start.
                    e.Graphics.DrawString(value.ToString(),
                        myFont, Brushes.White, sdi.BarPos + new Size(60 - value.ToString().Length * 4, -5));
                }
            }
            myFont.Dispose();
        }

        /// <summary>
        /// Opens the help manual: a .chm is tried first, then a .pdf. The Advanced category picks
        /// the Sup or Adv edition by bSuperTeam, and every other category gets the Pri edition. Any
        /// exception is shown as a message box.
        /// </summary>
        private void bt_Help_Click(object sender, System.EventArgs e)
        {
            try
            {
                #region Use chm format
                string help_file = "rescue\\CSR_RSC_Pri.chm";

                if (sys_config.Category == CSCategory.Advanced)
                {
                    if (CSF.bSuperTeam)
                        help_file = "rescue\\CSR_RSC_Sup.chm";
                    else
                        help_file = "rescue\\CSR_RSC_Adv.chm";
                }
                help_file = CSF.GetFullFile(help_file, CSFolder.Media);

                if (System.IO.File.Exists(help_file))
                {
                    // If a .chm exists but no program opens .chm files, the method stops here and
                    // does not fall back to the pdf.
                    if (!FileAssociation.IsAssociated(".chm"))
                    {
                        MessageBox.Show(@"Please set a default application for opening "".chm"" file.");
                        return;
                    }
                    Process p = new Process();
                    p.StartInfo = FileAssociation.Viewer(help_file);
                    p.Start();
                    return;
                }
                #endregion

                #region Use pdf format
                help_file = "rescue\\CSR_RSC_Pri.pdf";

                if (sys_config.Category == CSCategory.Advanced)
                {
                    if (CSF.bSuperTeam)
                        help_file = "rescue\\CSR_RSC_Sup.pdf";
                    else
                        help_file = "rescue\\CSR_RSC_Adv.pdf";
                }
                help_file = CSF.GetFullFile(help_file, CSFolder.Media);

                if (System.IO.File.Exists(help_file))
                {
                    if (!FileAssociation.IsAssociated(".pdf"))
                    {
                        MessageBox.Show(@"Please set a default application for opening "".pdf"" file.");
                        return;
                    }
                    Process p = new Process();
                    p.StartInfo = FileAssociation.Viewer(help_file);
                    p.Start();
                    return;
                }
                #endregion

                MessageBox.Show("Help file is not exist!");
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
            }
        }


        /// <summary>
        /// Connect to real robot. 
        /// </summary>
        internal static bool ConectRealRobot(ref WheelBot_Real robot)
        {
            // Returns true only when a robot is given, the user confirms the dialog, and Connect
            // succeeds with the port and id chosen there. The reference itself is not reassigned
            // here.
            if (robot == null) return false;

            AddRealRobotForm dlg = new AddRealRobotForm(robot.nickname, robot.MyID);

            if (dlg.ShowDialog() != DialogResult.OK) return false;
            if (!robot.Connect(dlg.PortPara, dlg.RobotID)) return false;

            return true;
        }

        /// <summary>
        /// Disconect the real robot. 
        /// </summary>
        private int DisConectRealRobot(VisualEntity robot)
        {
            // The cast assumes a WheelBot_Real; callers pass only the real robots. The status
            // returned by Close is not used by SelectRobot.
            return ((WheelBot_Real)robot).Close();
        }

        private void UpdateRobotButtons()
        {
            // Real-robot buttons are shown normal only when a USB COM port exists and the category
            // is not Primary. They are enabled only if bSuperTeam is also set; otherwise their
            // Enabled state is left as it was.
            int comportCount = COMPortInfo.GetUSBComPort().Count;

            PB_VirtualBlue.BackgroundImage = Properties.Resources.Rob_Blue_Virtual_NORMAL;
            PB_VirtualRed.BackgroundImage = Properties.Resources.ROb_Red_Virtual_NORMAL;
             
            if (comportCount > 0 && sys_config.Category != CSCategory.Primary)
            {
                PB_RealBlue.BackgroundImage = Properties.Resources.Rob_Blue_Real_NORMAL;
                PB_RealRed.BackgroundImage = Properties.Resources.Rob_Red_Real_NORMAL;
                if (CSF.bSuperTeam)
                {
                    PB_RealBlue.Enabled = true;
                    PB_RealRed.Enabled = true;
                }
            }
            else
            {
                PB_RealBlue.BackgroundImage = Properties.Resources.Rob_Blue_Real_DISABLE;
                PB_RealRed.BackgroundImage = Properties.Resources.Rob_Red_Real_DISABLE;
                PB_RealBlue.Enabled = false;
                PB_RealRed.Enabled = false;
            }


            // The selected robot's button is highlighted last, overriding the normal images set
            // above.
            if (allEntities.SelectedRobot == allEntities.Virtual_Blue) PB_VirtualBlue.BackgroundImage = Properties.Resources.Rob_Blue_Virtual_SELECTED;
            if (allEntities.SelectedRobot == allEntities.Real_Blue) PB_RealBlue.BackgroundImage = Properties.Resources.Rob_Blue_Real_SELECTED;
            if (allEntities.SelectedRobot == allEntities.Virtual_Red) PB_VirtualRed.BackgroundImage = Properties.Resources.Rob_Red_Virtual_SELECTED;
            if (allEntities.SelectedRobot == allEntities.Real_Red) PB_RealRed.BackgroundImage = Properties.Resources.RobRed_Real_SELECTED;


            // The map picture depends on the selection, so it is refreshed with the buttons.
            UpdateMapBKImage();
        }

        private void SelectRobot(VisualEntity robot)
        {
            // The new selection is stored before the old real robot is disconnected, and the early
            // returns below leave it selected either way.
            VisualEntity previous_robot = allEntities.SelectedRobot;
            allEntities.SelectedRobot = robot;

            // Disconnect the Real Robot
            if (previous_robot == allEntities.Real_Blue || previous_robot == allEntities.Real_Red)
            {
                // During a real-to-virtual game, ready to start, in either world or paused, the
                // previous real robot is left connected.
                if (GameInfo.bCoSpaceGame && GameInfo.game_state == GameState.Ready) return;
                if (GameInfo.bCoSpaceGame && GameInfo.game_state == GameState.World1) return;
                if (GameInfo.bCoSpaceGame && GameInfo.game_state == GameState.Pause) return;
                if (GameInfo.bCoSpaceGame && GameInfo.game_state == GameState.World2) return;

                DisConectRealRobot(previous_robot);
            }
        }

        /// <summary>
        /// Re-selecting the current robot does nothing; otherwise the selection changes and the
        /// buttons are refreshed.
        /// </summary>
        private void PB_VirtualBlue_Click(object sender, System.EventArgs e)
        {
            if (allEntities.SelectedRobot == allEntities.Virtual_Blue) return;

            SelectRobot(allEntities.Virtual_Blue);

            UpdateRobotButtons();
        }

        private void PB_VirtualRed_Click(object sender, System.EventArgs e)
        {
            if (allEntities.SelectedRobot == allEntities.Virtual_Red) return;

            SelectRobot(allEntities.Virtual_Red);

            UpdateRobotButtons();
        }

        private void PB_RealBlue_Click(object sender, System.EventArgs e)
        {
            // Real robots respond only under bSuperTeam and an activated platform. An unconnected
            // robot is selected only if the connect dialog succeeds; a connected one is selected
            // directly.
            if (!CSF.bSuperTeam) return;
            
            if(!CSF.IsActivated()){
                MessageBox.Show("Please active your platfrom to enable this function");
                return;
            }

            if (allEntities.SelectedRobot == allEntities.Real_Blue) return;

            if (allEntities.Real_Blue.bConnected == false)
            {
                if (ConectRealRobot(ref allEntities.Real_Blue)) SelectRobot(allEntities.Real_Blue);
            }
            else SelectRobot(allEntities.Real_Blue);

            // The buttons are refreshed even when connecting failed, so the images match the
            // unchanged selection.
            UpdateRobotButtons();
        }

        private void PB_RealRed_Click(object sender, System.EventArgs e)
        {
            if (!CSF.bSuperTeam) return;

            if(!CSF.IsActivated()){
                MessageBox.Show("Please active your platfrom to enable this function");
                return;
            }
            if (allEntities.SelectedRobot == allEntities.Real_Red) return;

            if (allEntities.Real_Red.bConnected == false)
            {
                if (ConectRealRobot(ref allEntities.Real_Red)) SelectRobot(allEntities.Real_Red);
            }
            else SelectRobot(allEntities.Real_Red);

            UpdateRobotButtons();
        }

        private void PB_RealBlue_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-clicking shows the robot's id, but only while it is connected.
            if (allEntities.Real_Blue.bConnected) MessageBox.Show(allEntities.Real_Blue.GetID());
        }

        private void PB_RealRed_DoubleClick(object sender, System.EventArgs e)
        {
            if (allEntities.Real_Red.bConnected) MessageBox.Show(allEntities.Real_Red.GetID());
        }

        public Bitmap CameraImage
        {
            get { return _cameraImage; }
            // A bitmap handed to this setter becomes owned by the form: the previous one is
            // disposed after being replaced, while the field maps and the robots' frames that the
            // map box may be showing are left to their owners.
            set
            {
                Image oldBitmp = _cameraImage;
                _cameraImage = value;
                PB_FieldMap.BackgroundImage = value;
                // Skipping disposal when the same bitmap is assigned again keeps the image being
                // displayed from being destroyed.
                if (oldBitmp != null && oldBitmp != value)
                {
                    oldBitmp.Dispose();
                }
            }
        }

        /// <summary>
        /// Leaving camera view restores the field map; the map tab is marked active and the others
        /// inactive.
        /// </summary>
        private void label_Map_Map_Click(object sender, EventArgs e)
        {
            bShowCSRCamera = false;
            UpdateMapBKImage();
            UpdateLable(label_Map_Map, true);
            UpdateLable(label_Map_Camera, false);
            UpdateLable(label_Map_Edit, false);

            label_MapPanel.Text = "Map";
        }

        /// <summary>
        /// The picture is not changed here: CameraImage's setter puts each new camera frame into
        /// the map box, and map clicks are ignored while bShowCSRCamera is set.
        /// </summary>
        private void label_Map_Camera_Click(object sender, EventArgs e)
        {
            UpdateLable(label_Map_Map, false);
            UpdateLable(label_Map_Camera, true);
            UpdateLable(label_Map_Edit, false);

            label_MapPanel.Text = "Camera";
            bShowCSRCamera = true;
        }

        /// <summary>
        /// Unloads the AI of both virtual robots, returns the panel to the map tab, and opens the
        /// colour editor for the selected virtual robot.
        /// </summary>
        private void label_Map_Edit_Click(object sender, EventArgs e)
        {
            allEntities.Virtual_Blue.UnLoadAI();
            allEntities.Virtual_Red.UnLoadAI();

            UpdateLable(label_Map_Map, true);
            UpdateLable(label_Map_Camera, false);
            UpdateLable(label_Map_Edit, false);

            label_MapPanel.Text = "Map";
            bShowCSRCamera = false;

            if ((allEntities.SelectedRobot == allEntities.Virtual_Blue) || (allEntities.SelectedRobot == allEntities.Virtual_Red))
            {
                // Any editor already open is closed before a new one is created, so at most one is
                // tracked in ColorDef_Form.
                if (this.ColorDef_Form != null)
                {
                    this.ColorDef_Form.Close();
                    this.ColorDef_Form = null;
                }

                this.ColorDef_Form = new ColorDefinationForm((DIY_WheelWithArm_RobotEntity)allEntities.SelectedRobot);
                this.ColorDef_Form.Show();
            }
            else
            {
                MessageBox.Show("Color editor for virtual robot.\r\n\r\nPlease select a VIRTUAL ROBOT firstly.");
            }
        }

        /// <summary>
        /// Releasing any key stops the selected robot, so it moves only while an arrow key is held.
        /// The same runtime-type test as KeyDown picks the cast.
        /// </summary>
        private void RCJ_ControlForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (allEntities.SelectedRobot.GetType() == allEntities.Virtual_Blue.GetType())
                ((DIY_WheelWithArm_RobotEntity)allEntities.SelectedRobot).SetSpeed(0, 0);
            else
                ((WheelBot_Real)allEntities.SelectedRobot).SetSpeed(0, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // The designer's component container is disposed only on explicit disposal, not
                // from a finalizer.
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

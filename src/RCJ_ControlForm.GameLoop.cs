/*
 * Runs the game and input loop of the control form. MyUpdate_Tick is the main timer handler. Each
 * tick it moves the agents, counts down the real-robot disconnect and polls for unplugged
 * hardware. It then reads the joystick, recomputes GameInfo.elapse_time and hands off to one of
 * the mode-specific update methods, and afterwards refreshes the countdown, camera view, scores
 * and penalty counters. PosHis_Tick is a second timer that keeps a short pose history per robot,
 * relocates robots that have stopped moving, regenerates gems and expires super objects. Joystick,
 * gamepad and mouse-drag input all end in DriveRobot, which turns stick axes into clamped wheel
 * speeds for the selected robot.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Xna.Framework;
using System.Drawing.Drawing2D;
using CS.Rescue.Lib;
using System.IO;
using CS.Base.Doc;
using CS.Rescue.Map;
using RED_StateMachine;

namespace CS.Rescue
{
    public partial class RCJ_ControlForm : Form
    {
        #region update

        /// <summary>
        /// Runs the two-world virtual-vs-virtual game. In World1 each robot can teleport once a
        /// time window opens, and the switch to World2 happens when both robots have teleported or
        /// quit. In World2 each robot is held back until the game clock passes its own teleport
        /// time, and only then does its AI run again.
        /// </summary>
        void MyUpdate_VirtualToVirtualGame()
        {
            // Total game length in minutes. It is compared with the Minutes component of
            // elapse_time, not with TotalMinutes.
            int normal_game_time = GameInfo.CompetitionDuration_VR + GameInfo.CompetitionDuration_CS;

            if (GameInfo.game_state == GameState.World2 &&
                GameInfo.elapse_time.Minutes >= normal_game_time)
            {
                StopRobot_and_EndGame();
                return;
            }

            // A gem still lying within 5 units of Field2's position on both X and Y counts as not
            // yet collected. If no gem is found there, the game ends at once.
            if (sys_config.bStoppedWhenCollectedAllGem)
            {
                float gp_x = allEntities.Field2.Position.X;
                float gp_y = allEntities.Field2.Position.Y;
                bool notAllGemTaken = false;
                for (int g1 = 0; g1 < All_AIGems.Count; g1++)
                {
                    if (Math.Abs(gp_x - All_AIGems[g1].gem.Position.X) < 5 &&
                            Math.Abs(gp_y - All_AIGems[g1].gem.Position.Y) < 5)
                    {
                        notAllGemTaken = true;
                        break;
                    }
                }
                if (notAllGemTaken == false)
                {
                    StopRobot_and_EndGame(); return;
                }
            }

            if (GameInfo.game_state == GameState.World1)
            {
                // Before (CS duration - CS_Diff) minutes no teleport is allowed, and all teleport
                // state is reset every tick. For example, CS=5 and Diff=1 keeps the first 240
                // seconds closed.
                if (GameInfo.elapse_time.TotalSeconds <
                    (GameInfo.CompetitionDuration_CS - GameInfo.CompetitionDuration_CS_Diff) * 60)
                {
                    GameInfo.BlueTeam.RobA.bTeleported = false;
                    GameInfo.RedTeam.RobA.bTeleported = false;
                    PlaceCount_Blue = 0;
                    PlaceCount_Red = 0;
                    TeleportPosBlue = 0;
                    TeleportPosRed = 0;
                }
                else
                {
                    // GetTeleport returns a positive index when the robot stands on a teleport
                    // spot. That index later selects the robot's World2 start position.
                    int indexBlue = allEntities.Virtual_Blue.GetTeleport();
                    int indexRed = allEntities.Virtual_Red.GetTeleport();
                    // Once both robots are done, the clock restarts from the earlier teleport time
                    // minus 2 seconds. Example: Red teleports at 4:10 and Blue at 4:30, so World2
                    // starts at 4:08. Red then waits about 2 seconds and Blue about 22 seconds
                    // before playing, which keeps the later teleporter from gaining time.
                    if ((GameInfo.BlueTeam.RobA.bTeleported || GameInfo.BlueTeam.bQuit) &&
                        (GameInfo.RedTeam.RobA.bTeleported || GameInfo.RedTeam.bQuit))
                    {
                        if (GameInfo.RedTeam.RobA.TeleportTime < GameInfo.BlueTeam.RobA.TeleportTime)
                            GameInfo.elapse_time = GameInfo.RedTeam.RobA.TeleportTime;
                        else
                            GameInfo.elapse_time = GameInfo.BlueTeam.RobA.TeleportTime;
                        // GameStart_time is shifted so the recomputation at the top of the next
                        // tick yields the same rewound clock that is set just below.
                        GameInfo.GameStart_time = (DateTime.Now - GameInfo.elapse_time)
                                                 + new TimeSpan(0, 0, 2);
                        GameInfo.elapse_time -= new TimeSpan(0, 0, 2);
                        Enter_World2();
                    }
                    #region BlueA
                    // A teleport moves the robot far off the field, stamps its time, adds 100
                    // points and remembers the spot index.
                    if (!GameInfo.BlueTeam.RobA.bTeleported)
                    {
                        if (indexBlue > 0)
                        {
                            allEntities.Virtual_Blue.SetPose(new Vector3(1000, 0, 1000), new Vector3(0, 0, 0));
                            GameInfo.BlueTeam.RobA.bTeleported = true;
                            GameInfo.BlueTeam.RobA.TeleportTime = GameInfo.elapse_time;

                            GameInfo.BlueTeam.Score += 100;

                            TeleportPosBlue = indexBlue;

                            AddSBInfo(RobotID.Blue1, "Teleported", "Blue Teleports");
                            PlaySound("Teleport.wav");
                        }
                        else if (GameInfo.elapse_time.TotalSeconds > GameInfo.CompetitionDuration_CS * 60)
                        {
                            allEntities.Virtual_Blue.SetPose(new Vector3(1000, 0, 1000), new Vector3(0, 0, 0));
                            GameInfo.BlueTeam.RobA.bTeleported = true;
                            GameInfo.BlueTeam.RobA.TeleportTime = GameInfo.elapse_time;
                        }
                    }
                    #endregion
                    #region RedA
                    // Same teleport and forced-teleport rules as Blue, using the Red fields.
                    if (!GameInfo.RedTeam.RobA.bTeleported)
                    {
                        if (indexRed > 0)
                        {
                            allEntities.Virtual_Red.SetPose(new Vector3(1000, 0, 1000), new Vector3(0, 0, 0));
                            GameInfo.RedTeam.RobA.bTeleported = true;
                            GameInfo.RedTeam.RobA.TeleportTime = GameInfo.elapse_time;
                            GameInfo.RedTeam.Score += 100;
                            TeleportPosRed = indexRed;
                            AddSBInfo(RobotID.Red1, "Teleported", "Red Teleports");
                            PlaySound("Teleport.wav");
                        }
                        else if (GameInfo.elapse_time.TotalSeconds > GameInfo.CompetitionDuration_CS * 60)
                        {
                            allEntities.Virtual_Red.SetPose(new Vector3(1000, 0, 1000), new Vector3(0, 0, 0));
                            GameInfo.RedTeam.RobA.bTeleported = true;
                            GameInfo.RedTeam.RobA.TeleportTime = GameInfo.elapse_time;
                        }
                    }
                    #endregion
                }
            }

            // Built from the Minutes and Seconds components, so any hours part of elapse_time is
            // dropped.
            int elapsedSeconds = GameInfo.elapse_time.Minutes * 60 + GameInfo.elapse_time.Seconds;
            // In World1 a robot is frozen when it has teleported, has penalty time left or has
            // quit. Otherwise its AI runs with world argument 0. The Red branches also zero
            // Real_Red.
            if (GameInfo.game_state == GameState.World1)
			{
                if (GameInfo.BlueTeam.RobA.bTeleported)
                {
                    allEntities.Virtual_Blue.SetSpeed(0, 0);
                    GameInfo.BlueTeam.RobA.bInGame = false;
                }
                else if (GameInfo.BlueTeam.RobA.PenaltyTime > 0 ||
                    GameInfo.BlueTeam.bQuit)
                {
                    allEntities.Virtual_Blue.SetSpeed(0, 0);
                    GameInfo.BlueTeam.RobA.bInGame = false;
                }
                else
                {
                    allEntities.Virtual_Blue.ExeAI(elapsedSeconds, 0, 0);
                    GameInfo.BlueTeam.RobA.bInGame = true;
                }
                if (GameInfo.RedTeam.RobA.bTeleported)
                {
                    allEntities.Real_Red.SetSpeed(0, 0);
                    allEntities.Virtual_Red.SetSpeed(0, 0);
                    GameInfo.RedTeam.RobA.bInGame = false;
                }
                else if (GameInfo.RedTeam.RobA.PenaltyTime > 0 ||
                GameInfo.RedTeam.bQuit)
                {
                    allEntities.Real_Red.SetSpeed(0, 0);
                    allEntities.Virtual_Red.SetSpeed(0, 0);
                    GameInfo.RedTeam.RobA.bInGame = false;
                }
                else
                {
                    allEntities.Virtual_Red.ExeAI(elapsedSeconds, 0, 0);
                    GameInfo.RedTeam.RobA.bInGame = true;
                }
            }
            else if (GameInfo.game_state == GameState.World2)
            {
                #region Blue
                // A robot still 2 or more seconds before its teleport time stays parked off the
                // field.
                if ((GameInfo.elapse_time - GameInfo.BlueTeam.RobA.TeleportTime).TotalSeconds <= -2)
                {
                    allEntities.Virtual_Blue.SetSpeed(0, 0);
                    GameInfo.BlueTeam.RobA.bInGame = false;
                    // The off-field pose is applied on at most 3 ticks, not on every tick.
                    // PlaceCount_Blue is shared with the placement branch below, so those ticks
                    // also count toward its limit of 15.
                    if (PlaceCount_Blue < 3)
                    {
                        PlaceCount_Blue++;
                        allEntities.Virtual_Blue.SetPose(new Vector3(1000, 0, 1000), new Vector3(0, 0, 0));
                    }
                }
                else if (GameInfo.BlueTeam.RobA.PenaltyTime > 0 ||
                GameInfo.BlueTeam.bQuit)
                {
                    allEntities.Real_Blue.SetSpeed(0, 0);
                    allEntities.Virtual_Blue.SetSpeed(0, 0);
                    GameInfo.BlueTeam.RobA.bInGame = false;
                }
                else if (GameInfo.elapse_time <= GameInfo.BlueTeam.RobA.TeleportTime)
                {
                    allEntities.Virtual_Blue.SetSpeed(0, 0);
                    GameInfo.BlueTeam.RobA.bInGame = false;
                    // The limit of 15 counts the earlier off-field ticks too. After 3 parking
                    // ticks, at most 12 placements remain.
                    if (PlaceCount_Blue < 15)
                    {
                        PlaceCount_Blue++;
                        FieldDesigner field = allEntities.Field2;
                        // Only X and Z of this offset are used. Height is fixed at 0.022, and
                        // teleport_pos.W gives the heading about the Y axis.
                        Vector4 field_off = new Vector4(field.Position.X, 0.03f, field.Position.Z, 0f);
                        Vector4 teleport_pos = field.field_info.TeleportBlue[TeleportPosBlue];
                        Vector3 deposit_pos = field.FindNearestPoint_ForPlacing(
                            new Vector3(teleport_pos.X, teleport_pos.Y, teleport_pos.Z),
                            GetOppoRobotPos(RobotID.Blue1));
                        allEntities.Virtual_Blue.SetPose(
                            new Vector3(deposit_pos.X + field_off.X, 0.022f, deposit_pos.Z + field_off.Z),
                            new Vector3(0, teleport_pos.W, 0));
                    }
                }
                else
                {
                    // After its teleport time the robot plays again, with its AI in world argument
                    // 1.
                    allEntities.Virtual_Blue.ExeAI(elapsedSeconds, 0, 1);
                    GameInfo.BlueTeam.RobA.bInGame = true;
                }
                #endregion
                #region Red
                // Same hold, place and play sequence as Blue, using PlaceCount_Red and the
                // TeleportRed spots.
                if ((GameInfo.elapse_time - GameInfo.RedTeam.RobA.TeleportTime).TotalSeconds <= -2)
                {
                    allEntities.Virtual_Red.SetSpeed(0, 0);
                    GameInfo.RedTeam.RobA.bInGame = false;

                    if (PlaceCount_Red < 3)
                    {
                        PlaceCount_Red++;
                        allEntities.Virtual_Red.SetPose(new Vector3(1000, 0, 1000), new Vector3(0, 0, 0));

                    }
                }
                else if (GameInfo.RedTeam.RobA.PenaltyTime > 0 ||
                GameInfo.RedTeam.bQuit)
                {
                    allEntities.Real_Red.SetSpeed(0, 0);
                    allEntities.Virtual_Red.SetSpeed(0, 0);
                    GameInfo.RedTeam.RobA.bInGame = false;
                }
                else if (GameInfo.elapse_time <= GameInfo.RedTeam.RobA.TeleportTime)
                {
                    allEntities.Virtual_Red.SetSpeed(0, 0);
                    GameInfo.RedTeam.RobA.bInGame = false;

                    if (PlaceCount_Red < 15)
                    {
                        PlaceCount_Red++;
                        FieldDesigner field = allEntities.Field2;
                        Vector4 field_off = new Vector4(field.Position.X, 0.03f, field.Position.Z, 0f);
                        Vector4 teleport_pos = field.field_info.TeleportRed[TeleportPosRed];
                        Vector3 deposit_pos = field.FindNearestPoint_ForPlacing(
                            new Vector3(teleport_pos.X, teleport_pos.Y, teleport_pos.Z),
                            GetOppoRobotPos(RobotID.Red1));
                        allEntities.Virtual_Red.SetPose(
                            new Vector3(deposit_pos.X + field_off.X, 0.022f, deposit_pos.Z + field_off.Z),
                            new Vector3(0, teleport_pos.W, 0));
                    }
                }
                else
                {
                    allEntities.Virtual_Red.ExeAI(elapsedSeconds, 0, 1);
                    GameInfo.RedTeam.RobA.bInGame = true;
                }
                #endregion
            }
        }

        /// <summary>
        /// Runs the single-world game. It only acts in World2, ends the game when the time is up,
        /// and otherwise runs or freezes each robot's AI with world argument 1.
        /// </summary>
        void MyUpdate_SingleVirtualGame()
        {
            int normal_game_time = GameInfo.CompetitionDuration_VR + GameInfo.CompetitionDuration_CS;

            // Any state other than World2 leaves the robots untouched.
            if (GameInfo.game_state != GameState.World2)
                return;
            if (GameInfo.elapse_time.Minutes >= normal_game_time)
            {
                StopRobot_and_EndGame();
                return;
            }

            if (sys_config.bStoppedWhenCollectedAllGem) { }

            int elapsedSeconds = GameInfo.elapse_time.Minutes * 60 + GameInfo.elapse_time.Seconds;
            // Penalty time or quitting stops both the real and the virtual robot of that team.
            if (GameInfo.BlueTeam.RobA.PenaltyTime > 0 || GameInfo.BlueTeam.bQuit)
            {
                allEntities.Real_Blue.SetSpeed(0, 0);
                allEntities.Virtual_Blue.SetSpeed(0, 0);
                GameInfo.BlueTeam.RobA.bInGame = false;
            }
            else
            {
                allEntities.Virtual_Blue.ExeAI(elapsedSeconds, 0, 1);
                GameInfo.BlueTeam.RobA.bInGame = true;
            }
            if (GameInfo.RedTeam.RobA.PenaltyTime > 0 || GameInfo.RedTeam.bQuit)
            {
                allEntities.Real_Red.SetSpeed(0, 0);
                allEntities.Virtual_Red.SetSpeed(0, 0);
                GameInfo.RedTeam.RobA.bInGame = false;
            }
            else
            {
                allEntities.Virtual_Red.ExeAI(elapsedSeconds, 0, 1);
                GameInfo.RedTeam.RobA.bInGame = true;
            }
        }

        /// <summary>
        /// Main per-tick handler. The mode update runs only after elapse_time has been refreshed,
        /// and the countdown, scores and penalties use the value that the mode update may have
        /// rewritten.
        /// </summary>
        void MyUpdate_Tick(Object sender, EventArgs e)
        {
            // The interval is recorded before the bLoaded check, so ticks before loading are timed
            // too.
            int interval = (int)(DateTime.Now - lastTickTime).TotalMilliseconds;
            TickIntervals.Add(interval);
            lastTickTime = DateTime.Now;

            if (bLoaded == false)
                return;

            #region IAgent Movement
            // Agents move only during World2 and never in the eTeacher category.
            if (sys_config.Category != CSCategory.eTeacher)
            {
                if (GameInfo.game_state == GameState.World2)
                {
                    foreach (IAgent ia in allEntities.IAgents)
                        ia.Move();
                }
            }
            #endregion

            // iGameEndCount drops by one per tick, and the real robots are disconnected when it
            // reaches 1. For example, a value of 5 disconnects on the 4th tick and then stops at
            // 0.
            if (iGameEndCount > 0)
            {
                iGameEndCount--;
                if (iGameEndCount == 1)
                {
                    DisConectRealRobot(allEntities.Real_Blue);
                    DisConectRealRobot(allEntities.Real_Red);
                }
            }

            tick_count++;
            // Every 10th tick checks for an unplugged ZigBee device. A negative result disconnects
            // both real robots and falls back to Virtual_Blue, and the robot buttons are refreshed
            // on these ticks.
            if (tick_count % 10 == 0)
            {
                int num = CS.Base.ZigbeeCOM.ZigBeeCom.DetectUnplug();
                if (num < 0)
                {
                    DisConectRealRobot(allEntities.Real_Red);
                    DisConectRealRobot(allEntities.Real_Blue);
                    SelectRobot(allEntities.Virtual_Blue);
                }
                UpdateRobotButtons();
            }
            UpdateMapBKImage();

            // Real robots are asked to resend their commands on every tick.
            if (allEntities.Real_Blue != null)
                allEntities.Real_Blue.ReSendCmd();
            if (allEntities.Real_Red != null)
                allEntities.Real_Red.ReSendCmd();

            #region joystick handling

            // Controller state must be polled before DriveRobotByJoyStick reads its changed flags.
            game_controlers.Update();
            DriveRobotByJoyStick();

            #endregion

            UpdateSensorValueToGUI();

            #region check the stable of robots
            if (GameInfo.game_state == GameState.World1 || GameInfo.game_state == GameState.World2)
            {
                // The game clock is always wall time minus GameStart_time, so shifting
                // GameStart_time moves the clock.
                GameInfo.elapse_time = DateTime.Now - GameInfo.GameStart_time;

                // GameWorld.World1 selects the two-world virtual game. Otherwise a CoSpace game
                // picks the real-to-virtual update, in its super-team form when CSF.bSuperTeam is
                // set, and a plain game picks the single virtual update.
                if (GameInfo.World == GameWorld.World1)
                    MyUpdate_VirtualToVirtualGame();
                else
                {
                    if (GameInfo.bCoSpaceGame)
                    {
                        if (CSF.bSuperTeam)
                            MyUpdate_RealToVirtualGame_Super();
                        else
                            MyUpdate_RealToVirtualGame();
                    }
                    else
                        MyUpdate_SingleVirtualGame();
                }
            }
            #endregion

            #region count down
            // Remaining time is the total of both durations minus the elapsed time. The warning
            // sound plays once on entering the last 10 seconds, and the flag clears whenever more
            // than 10 seconds remain.
            TimeSpan ts = new TimeSpan(0, GameInfo.CompetitionDuration_CS + GameInfo.CompetitionDuration_VR, 0);
            ts -= GameInfo.elapse_time;

            if (ts.TotalSeconds < 10)
            {
                if (bCountDown == false)
                    PlaySound("CountDown.wav");
                bCountDown = true;
            }
            else
                bCountDown = false;

            string elapse_time_str = "";
            if (ts.TotalSeconds > 0)
            {
                // Example: 3 minutes 5 seconds left gives "03:05" followed by a newline. Zero or
                // negative time shows "00:00".
                elapse_time_str = "0" + ts.Minutes.ToString() + ":";
                if (ts.Seconds < 10)
                    elapse_time_str += "0";
                elapse_time_str += ts.Seconds.ToString() + "\n";
            }
            else
                elapse_time_str = "00:00";

            // Any exception from the score form or from switching the camera view is swallowed, so
            // the tick goes on.
            try
            {
                scoreForm.UpdateInfo(elapse_time_str, SBInfoRec);

                // In camera mode the map panel shows the selected virtual robot's front camera,
                // and only that robot renders it. With no virtual robot selected, the panel falls
                // back to the map and camera mode is switched off.
                if (bShowCSRCamera && bMapPanelExpanded)
                {
                    if (allEntities.SelectedRobot == allEntities.Virtual_Blue)
                    {
                        PB_FieldMap.BackgroundImage = allEntities.Virtual_Blue.FrontCamBMP;
                        allEntities.Virtual_Blue.bShowFrontCam = true;
                        allEntities.Virtual_Red.bShowFrontCam = false;
                    }
                    else if (allEntities.SelectedRobot == allEntities.Virtual_Red)
                    {
                        PB_FieldMap.BackgroundImage = allEntities.Virtual_Red.FrontCamBMP;
                        allEntities.Virtual_Blue.bShowFrontCam = false;
                        allEntities.Virtual_Red.bShowFrontCam = true;
                    }
                    else
                    {
                        allEntities.Virtual_Blue.bShowFrontCam = false;
                        allEntities.Virtual_Red.bShowFrontCam = false;
                        PB_FieldMap.BackgroundImage = allEntities.FieldMap1;
                        bShowCSRCamera = false;
                        UpdateLable(label_Map_Map, true);
                        UpdateLable(label_Map_Camera, false);
                        label_MapPanel.Text = "Map";
                    }

                }
            }
            catch
            {
            }
            #endregion

            #region update score             
            if (GameInfo.game_state == GameState.World1 ||
                GameInfo.game_state == GameState.World2)
            {
                RobotGameInfoUpdate(allEntities.Virtual_Blue, ref GameInfo.BlueTeam.Score, GameInfo.BlueTeam.RobA, RobotID.Blue1, GameInfo.BlueTeam.bQuit);
                RobotGameInfoUpdate(allEntities.Virtual_Red, ref GameInfo.RedTeam.Score, GameInfo.RedTeam.RobA, RobotID.Red1, GameInfo.RedTeam.bQuit);
            }
            #endregion

            #region debug value

            // DebugRobot 11 shows Blue's debug text and 21 shows Red's. Any other value shows
            // nothing.
            if (RobotDebugForm.IsHandleCreated && !RobotDebugForm.IsDisposed)
            {
                string info = "";
                if (RobotDebugForm.DebugRobot == 11)
                {
                    info = allEntities.Virtual_Blue.GetDebugInfo();
                    RobotDebugForm.UpdateDebugInfo(info, true);
                }
                else if (RobotDebugForm.DebugRobot == 21)
                {
                    info = allEntities.Virtual_Red.GetDebugInfo();
                    RobotDebugForm.UpdateDebugInfo(info, false);
                }
            }
            #endregion



            if (GameInfo.game_state == GameState.World1 ||
                GameInfo.game_state == GameState.World2)
            {
                // Penalty time counts down by one each tick during play. It keeps going below
                // zero, and the update methods treat every value of zero or less as no penalty.
                GameInfo.BlueTeam.RobA.PenaltyTime--;
                GameInfo.RedTeam.RobA.PenaltyTime--;
            }

            allEntities.ViewUpdater.FieldID = allEntities.CurField.ID;

            // While the score form's StableCount is between 2 and 5, this form is brought to the
            // front.
            if (scoreForm.StableCount > 1 && scoreForm.StableCount < 6)
                this.BringToFront();
        }

        #region check position and rotation
        /// <summary>
        /// Euclidean distance. The overloads accept the XNA and the Robotics PhysicalModel vector
        /// types in either mix.
        /// </summary>
        float DisV3(Vector3 P1, Vector3 P2)
        {
            float tmpX, tmpY, tmpZ;
            tmpX = P1.X - P2.X;
            tmpY = P1.Y - P2.Y;
            tmpZ = P1.Z - P2.Z;
            return (float)Math.Sqrt(tmpX * tmpX + tmpY * tmpY + tmpZ * tmpZ);
        }
        float DisV3(Vector3 P1, Microsoft.Robotics.PhysicalModel.Vector3 P2)
        {
            float tmpX, tmpY, tmpZ;
            tmpX = P1.X - P2.X;
            tmpY = P1.Y - P2.Y;
            tmpZ = P1.Z - P2.Z;
            return (float)Math.Sqrt(tmpX * tmpX + tmpY * tmpY + tmpZ * tmpZ);
        }
        float DisV3(Microsoft.Robotics.PhysicalModel.Vector3 P1, Microsoft.Robotics.PhysicalModel.Vector3 P2)
        {
            float tmpX, tmpY, tmpZ;
            tmpX = P1.X - P2.X;
            tmpY = P1.Y - P2.Y;
            tmpZ = P1.Z - P2.Z;
            return (float)Math.Sqrt(tmpX * tmpX + tmpY * tmpY + tmpZ * tmpZ);
        }

        /// <summary>
        /// Detects a stuck robot. Its pose goes into slot TimeIndexCM % 5 of a five-entry history
        /// per robot. If neither the position (by more than 0.03) nor the rotation vector (by more
        /// than 6) of slot 0 differs from any other slot, the robot is relocated.
        /// </summary>
        void CheckMovement(DIY_WheelWithArm_RobotEntity robot, DIY_WheelWithArm_RobotEntity oppo_robot,ref int score, GameRobot GIR, RobotID robID, bool bQuit)
        {
            float PosCri = 0.03f;
            float RotCri = 6;

            // The pose is stored before the quit and in-game checks, so the history stays current
            // while a robot is idle.
            HisPos[(int)robID, TimeIndexCM % 5] = robot.Position;
            HisRot[(int)robID, TimeIndexCM % 5] = robot.Rotation;
            if (bQuit) return;
            if (GIR.bInGame == false) return;

            bool Moved = false;

            for (int i = 1; i < 5; i++)
            {
                if (DisV3(HisPos[(int)robID, 0], HisPos[(int)robID, i]) > PosCri) { Moved = true; break; }
                if (DisV3(HisRot[(int)robID, 0], HisRot[(int)robID, i]) > RotCri) { Moved = true; break; }
            }
            if (Moved) return;

            // After a relocation the current slot holds a far-away point. The next four checks
            // then see movement, so a stuck robot is relocated at most once every 5 history ticks.
            HisPos[(int)robID, TimeIndexCM % 5] = new Vector3(1000, 1000, 1000);

            if (robID == RobotID.Blue1) Relocate_BlueA(false);
            if (robID == RobotID.Red1) Relocate_RedA(false);
        }

        /// <summary>
        /// Second timer for the movement history. TimeIndexCM advances first, so each call fills
        /// the next ring slot.
        /// </summary>
        void PosHis_Tick(Object sender, EventArgs e)
        {
            TimeIndexCM++;

            if (GameInfo.game_state == GameState.World1 ||
                GameInfo.game_state == GameState.World2)
            {
                CheckMovement(allEntities.Virtual_Blue, allEntities.Virtual_Red, ref GameInfo.BlueTeam.Score, GameInfo.BlueTeam.RobA, RobotID.Blue1, GameInfo.BlueTeam.bQuit);
                CheckMovement(allEntities.Virtual_Red, allEntities.Virtual_Blue, ref GameInfo.RedTeam.Score, GameInfo.RedTeam.RobA, RobotID.Red1, GameInfo.RedTeam.bQuit);
            }

            if (GameInfo.game_state == GameState.World1 ||
                GameInfo.game_state == GameState.World2)
            {
                // Gems are regenerated on every history tick during play when bRegenrateGem is
                // set.
                if (sys_config.bRegenrateGem) GenerateGems();
            }

            // Super-object timers count down per tick, index 0 for Blue and 1 for Red. When one
            // reaches 0, that robot's super object is reset to (0, 0, 0).
            if (iPlaceSuperGem[0] > 0) { iPlaceSuperGem[0]--; if (iPlaceSuperGem[0] == 0) allEntities.Virtual_Blue.SetSuperObj(0, 0, 0); }
            if (iPlaceSuperGem[1] > 0) { iPlaceSuperGem[1]--; if (iPlaceSuperGem[1] == 0) allEntities.Virtual_Red.SetSuperObj(0, 0, 0); }
        }
        #endregion
        #endregion

        /// <summary>
        /// Collects the positions to avoid when placing robotID: the other virtual robot plus every
        /// agent. X and Z are shifted into the current field's frame, and Y is left as is.
        /// </summary>
        List<Vector3> GetOppoRobotPos(RobotID robID)
        {
            List<Vector3> op_r_pos = new List<Vector3>();

            switch (robID)
            {
                case RobotID.Blue1:
                    op_r_pos.Add(allEntities.Virtual_Red.GetPosition());
                    break;
                case RobotID.Red1:
                    op_r_pos.Add(allEntities.Virtual_Blue.GetPosition());
                    break;
            }

            if (allEntities.IAgents != null)
            {
                foreach (IAgent ia in allEntities.IAgents)
                    op_r_pos.Add(ia.Position);
            }

            for (int i = 0; i < op_r_pos.Count; i++)
            {
                op_r_pos[i] = new Vector3(
                    op_r_pos[i].X - allEntities.CurField.Position.X,
                    op_r_pos[i].Y,
                    op_r_pos[i].Z - allEntities.CurField.Position.Z);
            }

            return op_r_pos;
        }

        #region Speak
        /// <summary>
        /// Speech is spoken only when a voice.txt file exists in the team folder.
        /// </summary>
        void Speaking(string Text)
        {
            if (File.Exists(CSF.GetFullFile("voice.txt", CSFolder.Team)) == false)
                return;

            allEntities.Player.Text = Text;
            allEntities.Player.Play();
        }
        #endregion
        #region Joystick support
        /// <summary>
        /// Mixes the stick axes into wheel speeds for the selected robot. Speeds are scaled by 200
        /// and clamped to the range -5 to 5.
        /// </summary>
        void DriveRobot(int x, int y)
        {
            if (allEntities.SelectedRobot == null)
                return;

            int left, right;
            int div = 200;

            // Horizontal dead zone: any |x| below 160 counts as straight.
            if (x > -160 && x < 160)
                x = 0;

            // Forward uses left = y + x and right = y - x, and reverse swaps them. Example: x=500,
            // y=1000 gives 1500/200=7, clamped to 5, and 500/200=2. Reverse with y=-1000 gives -5
            // and -2.
            if (y > -100) // forward
            {
                left = (y + x);
                right = (y - x);
            }
            else // backward
            {
                left = (y - x);
                right = (y + x);
            }

            left /= div;
            right /= div;

            if (left > 5) left = 5;
            if (right > 5) right = 5;
            if (left < -5) left = -5;
            if (right < -5) right = -5;


            // The robot type is picked by name string to choose which SetSpeed is called. Any
            // other type is ignored.
            if (allEntities.SelectedRobot.GetType().ToString().Contains("WheelBot_Real"))
                ((WheelBot_Real)allEntities.SelectedRobot).SetSpeed(left, right);
            else if (allEntities.SelectedRobot.GetType().ToString().Contains("DIY_WheelWithArm_RobotEntity"))
                ((DIY_WheelWithArm_RobotEntity)(allEntities.SelectedRobot)).SetSpeed(left, right);
        }

        /// <summary>
        /// Drives the selected robot from the first controller only. A product name containing
        /// "360" selects the Xbox path, and any other name selects the button-and-axis path.
        /// </summary>
        void DriveRobotByJoyStick()
        {
            int num_sticks = game_controlers.gsic.Count;

            // Only one joystick is used!
            int stick_num = 0;
            int ind = 1;
            if (num_sticks <= stick_num)
                return;

            bool b360 = false;
            if (game_controlers.gsic[stick_num].gsd.ProductName.Contains("360"))
                b360 = true;

            int x = 0;
            int y = 0;

            if (b360 == false)
            {// Logitech Wireless Gamepad F710             
                // update motor speeds only when stick new data received               
                if (game_controlers.gsic[stick_num].gss.bChanged)
                {
                    // New data resets the idle counter. Later buttons override earlier ones, and
                    // fresh axis data overrides the buttons.
                    Command_Count[ind] = 0;
                    //Check the button status
                    if (game_controlers.gsic[stick_num].gss.bButtons[0]) //up
                        y = 1000;
                    if (game_controlers.gsic[stick_num].gss.bButtons[2]) //down
                        y = -1000;
                    if (game_controlers.gsic[stick_num].gss.bButtons[1]) //right
                        x = 1000;
                    if (game_controlers.gsic[stick_num].gss.bButtons[3]) //left
                        x = -1000;

                    if (game_controlers.gsic[stick_num].gss.bAxsChanged)
                    {
                        x = game_controlers.gsic[stick_num].gss.x;
                        y = game_controlers.gsic[stick_num].gss.y;
                    }

                    DriveRobot(x, y);
                }
                else
                {
                    // With no new data and none of the four direction buttons held, the robot is
                    // stopped.
                    if (!game_controlers.gsic[stick_num].gss.bButtons[0] &&
                        !game_controlers.gsic[stick_num].gss.bButtons[2] &&
                        !game_controlers.gsic[stick_num].gss.bButtons[1] &&
                        !game_controlers.gsic[stick_num].gss.bButtons[3])
                    {
                        DriveRobot(0, 0);
                    }
                }
            }
            else
            { // XBOX 360
                if (game_controlers.gsic[stick_num].gss.bChanged)
                {
                    Command_Count[ind] = 0;
                    // If both left-stick axes are inside ±20, the right stick is used instead. Y
                    // is negated so that pushing forward gives a positive y.
                    if (game_controlers.gsic[stick_num].gss.bAxsChanged)
                    {
                        x = game_controlers.gsic[stick_num].gss.x;
                        y = game_controlers.gsic[stick_num].gss.y;

                        if (Math.Abs(x) < 20 && Math.Abs(y) < 20)
                        {
                            x = game_controlers.gsic[stick_num].gss.rx;
                            y = game_controlers.gsic[stick_num].gss.ry;
                        }

                        DriveRobot(x, -y);
                    }
                }
            }

            // The counter rises on every call and is reset by new data. On the third call without
            // new data the robot is stopped once.
            Command_Count[ind]++;
            if (Command_Count[ind] == 3)
                DriveRobot(0, 0);
        }
        #endregion

        /// <summary>
        /// Draws a shaded ball with two arcs showing stick deflection, and sets it as the image. A
        /// deflection of 1100 reaches half the box. Example: height 100 and y=1000 give dy=45.
        /// </summary>
        void DrawJoystick_Old(PictureBox picJoystick, int x, int y)
        {
            Bitmap bmp = new Bitmap(picJoystick.Width, picJoystick.Height);
            Graphics grp = Graphics.FromImage(bmp);

            int wd = bmp.Width - 1;
            int ht = bmp.Height - 1;


            grp.Clear(Color.Transparent);
            grp.SmoothingMode = SmoothingMode.HighQuality;
            GraphicsPath gp = new GraphicsPath();
            gp.AddEllipse(0, 0, wd, ht);
            PathGradientBrush pgb = new PathGradientBrush(gp);

            pgb.CenterPoint = new PointF(wd / 3f, ht / 3f);
            pgb.CenterColor = Color.White;
            pgb.SurroundColors = new Color[] { Color.LightGray };
            grp.FillPath(pgb, gp);

            grp.DrawPath(Pens.Black, gp);


            int dy = y * ht / (2 * 1100);
            if (dy > 0)
            {
                // A positive dy bows the horizontal arc upward, zero draws a straight line, and a
                // negative dy bows it downward. The vertical arc works the same way with dx.
                grp.DrawArc(Pens.Black, 0, ht / 2 - dy, wd, 2 * dy, 180, 180);
            }
            else if (dy == 0)
            {
                grp.DrawLine(Pens.Black, 0, ht / 2, wd, ht / 2);
            }
            else
            {
                grp.DrawArc(Pens.Black, 0, ht / 2 + dy, wd, -2 * dy, 0, 180);
            }

            int dx = x * wd / (2 * 1100);
            if (dx > 0)
            {
                grp.DrawArc(Pens.Black, wd / 2 - dx, 0, 2 * dx, ht, 270, 180);
            }
            else if (dx == 0)
            {
                grp.DrawLine(Pens.Black, wd / 2, 0, wd / 2, ht);
            }
            else
            {
                grp.DrawArc(Pens.Black, wd / 2 + dx, 0, -2 * dx, ht, 90, 180);
            }

            picJoystick.Image = bmp;
        }

        /// <summary>
        /// Draws the same deflection arcs in silver on a transparent bitmap and sets it as the
        /// background image.
        /// </summary>
        void DrawJoystick(PictureBox picJoystick, int x, int y)
        {
            Bitmap bmp = new Bitmap(picJoystick.Width, picJoystick.Height);
            Graphics grp = Graphics.FromImage(bmp);

            int wd = bmp.Width - 1;
            int ht = bmp.Height - 1;

            int dy = y * ht / (2 * 1100);
            if (dy > 0)
            {
                grp.DrawArc(Pens.Silver, 0, ht / 2 - dy, wd, 2 * dy, 180, 180);
            }
            else if (dy == 0)
            {
                grp.DrawLine(Pens.Silver, 0, ht / 2, wd, ht / 2);
            }
            else
            {
                grp.DrawArc(Pens.Silver, 0, ht / 2 + dy, wd, -2 * dy, 0, 180);
            }

            int dx = x * wd / (2 * 1100);
            if (dx > 0)
            {
                grp.DrawArc(Pens.Silver, wd / 2 - dx, 0, 2 * dx, ht, 270, 180);
            }
            else if (dx == 0)
            {
                grp.DrawLine(Pens.Silver, wd / 2, 0, wd / 2, ht);
            }
            else
            {
                grp.DrawArc(Pens.Silver, wd / 2 + dx, 0, -2 * dx, ht, 90, 180);
            }
            grp.Dispose();

            Image old = picJoystick.BackgroundImage;
            picJoystick.BackgroundImage = bmp;
            // The replaced background bitmap is disposed so repeated redraws do not build up
            // images.
            if (old != null) old.Dispose();
        }

        /// <summary>
        /// Flips y so that a screen-down input becomes a negative (backward) value, redraws the
        /// arcs, and drives the robot only for picJoystickA.
        /// </summary>
        public void UpdateJoystickAxes(PictureBox picJoystick, int ax, int ay)
        {
            int x = ax;
            int y = -ay;

            DrawJoystick(picJoystick, x, y);

            if (picJoystick == picJoystickA)
                DriveRobot(x, y);
        }

        private void picJoystickA_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The mouse position is clamped to the box and mapped to -1000 to 1000. Example:
                // width 200 and x=150 give 150*2000/200-1000 = 500.
                int x = Math.Min(picJoystickA.Width, Math.Max(e.X, 0));
                int y = Math.Min(picJoystickA.Height, Math.Max(e.Y, 0));

                x = (x * 2000 / picJoystickA.Width) - 1000;
                y = (y * 2000 / picJoystickA.Height) - 1000;

                UpdateJoystickAxes(picJoystickA, x, y);
            }
        }

        private void picJoystickA_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the box or releasing the button recentres the stick, which stops the robot.
            UpdateJoystickAxes(picJoystickA, 0, 0);
        }

        private void picJoystickA_MouseUp(object sender, MouseEventArgs e)
        {
            picJoystickA_MouseLeave(sender, e);
        }
    }
}

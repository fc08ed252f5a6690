/*
 * Scores a robot rescue game on a simulated field. RobotGameInfoUpdate reads a robot's search
 * state and hands it on to FoundTreasure for a gem pickup, UnloadTreasureStart and UnloadTreasure
 * for reaching the start box, and UpdateUnLoadedScore for finishing a deposit. It then runs the
 * swamp, blind-area, trap and out-of-field tests. These steps change the score passed by ref and
 * the GameRobot state, mainly its on-board gems and bUnloadingGem, which UnloadTreasure sets and
 * UpdateUnLoadedScore or TestingOutsideField clears. The two MyUpdate_RealToVirtualGame methods
 * run the second world: they end the game when time is up, turn real-robot teleport signals into a
 * +100 bonus, hold each teleported virtual robot at its placement point for 12 calls, then let its
 * AI drive.
 */
using System;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Dss.Core; 
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.ServiceModel.DsspServiceBase;
using Microsoft.Ccr.Core;


using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Robotics.Simulation;
using Microsoft.Robotics.Simulation.Physics;



using CS.Rescue.Lib;
using CS.Rescue.Map;

namespace CS.Rescue
{
    public partial class RCJ_ControlForm : System.Windows.Forms.Form
    {
        /// //////////////////////////////////////////////////
        /// 
        /// Found the search objects
        /// 
        /// //////////////////////////////////////////////////
        private void FoundTreasure(DIY_WheelWithArm_RobotEntity robot, ref int score, GameRobot GIR, RobotID robID)
        {
            // Handles one detected gem: checks that this side may collect it, takes it out of
            // play, adds its value to score and loads it on the robot.
            AIGemInfo info;
            // The two unload rule points are used to look for a gem, and info is only meaningful
            // when this returns true, so nothing else runs otherwise.
            if (!DoesRobotFindObject(robot.RulePos_Unload.Left_CS_Pos,
                robot.RulePos_Unload.Right_CS_Pos, out info)) return;     

            // Outside super-team mode each side may only collect its own kinds: Blue1 skips Silver
            // and Gold, Red1 skips Platinum and Diamond, and such gems are left where they are.
            if (!CS.Base.Doc.CSF.bSuperTeam)
            {
                if (robID == RobotID.Blue1 &&
                    (info.type == GemType.Silver || info.type == GemType.Gold))
                    return;

                if (robID == RobotID.Red1 &&
                    (info.type == GemType.Platinum || info.type == GemType.Diamond))
                    return;
            }

            // Shifting the gem by 1600 on X and Z moves it far off the playing area instead of
            // removing the entity.
            info.gem.SetPose(info.gem.Position + new Vector3(1600, 0, 1600));

            // The value counts at once, and LoadOneGem also records it on the robot, so a later
            // trap in TestingTrap can take the same amount back.
            score += info.score;

            GIR.LoadOneGem(info.score, info.type);

            if (robID == RobotID.Blue1)
            {
                myLog.Log.Add("BlueA  Find Treasure : Blue Score = " + GameInfo.BlueTeam.Score + ";  --" + GameInfo.elapse_time);
                AddSBInfo(RobotID.Blue1, "Found " + info.type + "  +" + info.score, "Blue team found a" + info.type + " object  +" + info.score + "points.");

                // Diamond and Platinum are the kinds Blue may only take in super-team mode, so
                // they get the special sound; every sound here is muted while bCountDown is set.
                if (info.type == GemType.Diamond || info.type == GemType.Platinum)
                {
                    if (!bCountDown) PlaySound("SuperTreasure.wav");
                }
                else
                {
                    if (!bCountDown) PlaySound("Treasure.wav");
                }

                // The count is read after this gem is loaded, so the message appears on the pickup
                // that brings the load to exactly six.
                if (GIR.GetTotalGemNum() == 6)
                    AddSBInfo(RobotID.Blue1, "Fully Loaded ", "Blue team is fully loaded");
            }
            else if (robID == RobotID.Red1)
            {
                myLog.Log.Add("RedA Find Treasure : Red Score = " + GameInfo.RedTeam.Score + ";  --" + GameInfo.elapse_time);
                AddSBInfo(RobotID.Red1, "Found " + info.type + "  +" + info.score, "Red team found a" + info.type + " object +" + info.score + "points.");

                // Mirrors the Blue case: Silver and Gold are the kinds Red may only take in
                // super-team mode.
                if (info.type == GemType.Silver || info.type == GemType.Gold)
                {
                    if (!bCountDown) PlaySound("SuperTreasure.wav");
                }
                else
                {
                    if (!bCountDown) PlaySound("Treasure.wav");
                }

                if (GIR.GetTotalGemNum() == 6)
                    AddSBInfo(RobotID.Red1, "Fully Loaded ", "Red team is fully loaded");
            }
        }

        /// //////////////////////////////////////////////////
        /// 
        /// Put gems in the start box
        /// 
        /// //////////////////////////////////////////////////
        private void UpdateUnLoadedScore(DIY_WheelWithArm_RobotEntity robot, GameRobot GIR, ref int score, RobotID robID)
        {
            // Runs only after UnloadTreasure has flagged a deposit in progress.
            if (!GIR.bUnloadingGem) return;

            // Within 6 seconds of GIR.LastReplace_Time the deposit is cancelled and searching
            // restarts. Because the flag is cleared here, the final check below fails and no
            // points are paid on this call.
            if (((DateTime.Now) - GIR.LastReplace_Time).TotalSeconds < 6)
            {
                robot.StartSearch();
                GIR.bUnloadingGem = false;
            }

            
            // Deposits can only complete near the world origin, within ±20 on X and Z. Elsewhere
            // the flag stays set and the test repeats on the next call.
            if (robot.Position.X > 20 || robot.Position.X < -20) return;
            if (robot.Position.Z > 20 || robot.Position.Z < -20) return;


            FieldDesigner field = allEntities.CurField;

            double fd = 0.066;

            // The probe points lie 0.066 from the centre at heading +45° and -45°, with Rotation.Y
            // treated as degrees. Example with Rotation.Y = 0: the left probe is at (0.0467,
            // 0.0467) and the right at (-0.0467, 0.0467) in (x, z).
            float left_z = (float)(fd * Math.Cos((45 + robot.Rotation.Y) * 3.14159 / 180));
            float right_z = (float)(fd * Math.Cos((-45 + robot.Rotation.Y) * 3.14159 / 180));
            float left_x = (float)(fd * Math.Sin((45 + robot.Rotation.Y) * 3.14159 / 180));
            float right_x = (float)(fd * Math.Sin((-45 + robot.Rotation.Y) * 3.14159 / 180));

            // Both probes are made field-relative by subtracting the field position. The deposit
            // completes only when both are classified Out_Field.
            FieldObjectType objL = (field.IsInObjectBox(robot.Position.X + right_x  - field.Position.X,
                robot.Position.Z + right_z - field.Position.Z));

            FieldObjectType objR = (field.IsInObjectBox(robot.Position.X + left_x - field.Position.X,
              robot.Position.Z + left_z - field.Position.Z));

            if (objL == FieldObjectType.Out_Field && objR == FieldObjectType.Out_Field
                && GIR.bUnloadingGem)
            {

                string spec = "";
                // spec starts empty. It is announced only when GetSuperGem makes it non-empty and
                // also returns a positive reward.
                LoadGem SpeGem = GIR.GetSuperGem(robID, out spec);

                
                int regularscore = GIR.GetTotalGemScore();
                // Example: on-board gems worth 30 plus a reward of 20 add 50 to score, while the
                // first message reports only the 30.
                int totalscore = regularscore + SpeGem.reward;

                score += totalscore;

                // The gems and the flag are cleared together to close the deposit, so the same
                // load cannot be paid a second time.
                GIR.ClearOnBotGems();
                GIR.bUnloadingGem = false;

                string teamstr = "Blue";
                if (robID != RobotID.Blue1) teamstr = "Red";

                AddSBInfo(robID, "Deposited successfully  +" + regularscore, teamstr + " team deposited sucessfully, add " + regularscore + " points");
                if (!bCountDown) PlaySound("TreasureBox.wav");

                if (spec.Length > 0 && SpeGem.reward > 0)
                    AddSBInfo(robID, spec + " Deposited  +" + SpeGem.reward, teamstr + " team deposited " + spec + ", add " + SpeGem.reward + " points");

                // A bonus gem with a positive score causes PlaceSuperGem to put a new gem of that
                // type on the field.
                if (SpeGem.score > 0)
                {
                    PlaceSuperGem(SpeGem.type);

                    AddSBInfo(robID, SpeGem.type + " created", teamstr + " team created a " + SpeGem.type + " object");
                }

            }
        }

        /// <summary>
        /// Only announces and changes no state. Both rule points must fall in the same object box,
        /// and when that box is Start_Box with no deposit yet running, "Depositing..." is shown.
        /// </summary>
        private void UnloadTreasureStart(DIY_WheelWithArm_RobotEntity robot, GameRobot GIR, RobotID robID)
        {
            FieldDesigner field = allEntities.CurField;
            FieldObjectType _objL = (field.IsInObjectBox(robot.RulePos_Unload.Right_CS_Pos.X - field.Position.X,
                robot.RulePos_Unload.Right_CS_Pos.Z - field.Position.Z));

            FieldObjectType _objR = (field.IsInObjectBox(robot.RulePos_Unload.Left_CS_Pos.X - field.Position.X,
                robot.RulePos_Unload.Left_CS_Pos.Z - field.Position.Z));

            // A robot whose points straddle two boxes, or whose points are both off the field, is
            // ignored.
            if (_objL != _objR) return;
            if (_objL == FieldObjectType.Out_Field) return;

            if (_objL == FieldObjectType.Start_Box)
            {
                if (robID == RobotID.Blue1)
                {  
                    if (!GIR.bUnloadingGem)
                        AddSBInfo(RobotID.Blue1, "Depositing...", "Blue team is depositing");
                }
                else if (robID == RobotID.Red1)
                {
                    if (!GIR.bUnloadingGem)
                        AddSBInfo(RobotID.Red1, "Depositing...", "Red team is depositing");
                }
            }

        }



        /// <summary>
        /// Marks a deposit as started when both unload points lie in the start box. The points
        /// themselves are paid later by UpdateUnLoadedScore.
        /// </summary>
        private void UnloadTreasure(DIY_WheelWithArm_RobotEntity robot, ref int score, GameRobot GIR, RobotID robID)
        {
            FieldDesigner field = allEntities.CurField;
            
            FieldObjectType _objL = (field.IsInObjectBox(robot.RulePos_Unload.Left_CS_Pos.X - field.Position.X,
                robot.RulePos_Unload.Left_CS_Pos.Z - field.Position.Z));

            FieldObjectType _objR = (field.IsInObjectBox(robot.RulePos_Unload.Right_CS_Pos.X - field.Position.X,
                robot.RulePos_Unload.Right_CS_Pos.Z - field.Position.Z));

            if (_objL != _objR) return;
            if (_objL == FieldObjectType.Out_Field) return;

            if (_objL == FieldObjectType.Start_Box)
            {
                // A robot serving a penalty can reach the box but starts no deposit; the log line
                // is still written.
                if (GIR.PenaltyTime <= 0) GIR.bUnloadingGem = true;

                if (robID == RobotID.Blue1)
                {
                    myLog.Log.Add("BlueA  Unload Treasure : Blue Score = " + GameInfo.BlueTeam.Score + ";  --" + GameInfo.elapse_time);
                }
                else if (robID == RobotID.Red1)
                {
                    myLog.Log.Add("RedA Unload Treasure : Red Score = " + GameInfo.RedTeam.Score + ";  --" + GameInfo.elapse_time);
                }
            }
        }

        /// <summary>
        /// Returns true when the robot counts as outside. On Field2 outside the Entry category only
        /// the robot centre is tested, without the frame. Otherwise both probe points must be out
        /// (frame included), so a robot with one probe still inside is not out.
        /// </summary>
        private bool IsOutOfField(DIY_WheelWithArm_RobotEntity robot, FieldDesigner field)
        {


            // Super Mission Team
            if (field == allEntities.Field2 && sys_config.Category != RED_StateMachine.CSCategory.Entry)
                return allEntities.CurField.IsOutField_NoFrame(robot.Position.X - field.Position.X, robot.Position.Z - field.Position.Z);


            // Entry Team
            double fd = 0.066;

            // Uses the same ±45° probes as UpdateUnLoadedScore.
            float left_z = (float)(fd * Math.Cos((45 + robot.Rotation.Y) * 3.14159 / 180));
            float right_z = (float)(fd * Math.Cos((-45 + robot.Rotation.Y) * 3.14159 / 180));
            float left_x = (float)(fd * Math.Sin((45 + robot.Rotation.Y) * 3.14159 / 180));
            float right_x = (float)(fd * Math.Sin((-45 + robot.Rotation.Y) * 3.14159 / 180));

            return allEntities.CurField.IsOutField_WithFrame(robot.Position.X + left_x - field.Position.X,
                robot.Position.Z + left_z - field.Position.Z) &&
                allEntities.CurField.IsOutField_WithFrame(robot.Position.X + right_x - field.Position.X,
                robot.Position.Z + right_z - field.Position.Z);     


        }
        /// <summary>
        /// Penalises a robot found outside the field and aborts any deposit in progress; score
        /// itself is not changed here.
        /// </summary>
        private void TestingOutsideField(DIY_WheelWithArm_RobotEntity robot,ref int score, GameRobot GIR, RobotID robID)
        {
            // Robots posed far away are skipped, such as the quit pose at X = 1000 used by the
            // teleport code.
            if (robot.Position.X > 100) return;//simulation steps is too fast

            

            FieldDesigner field = allEntities.CurField;

        
            if (IsOutOfField(robot, field))
            {
                // PanaltyRobot gets the penalty counter by ref; UnloadTreasure and the teleport
                // code later read it as PenaltyTime.
                PanaltyRobot(robot, robID, ref GIR.PenaltyTime, "Outside");

                // Leaving the field mid-deposit cancels it before UpdateUnLoadedScore can pay it,
                // and the carried gems stay on board.
                if (GIR.bUnloadingGem)
                {
                    GIR.bUnloadingGem = false;
                    if (robID == RobotID.Blue1)
                    {
                        AddSBInfo(RobotID.Blue1, "Deposited unsuccessfully", "Blue team deposited unsucessfully");
                        myLog.Log.Add("BlueA Unloading Failed.!Blue Score = " + GameInfo.BlueTeam.Score +
                            ";--" + GameInfo.elapse_time);
                    }
                    else
                    {
                        AddSBInfo(robID, "Deposited unsuccessfully", "Red team deposited unsucessfully");
                        myLog.Log.Add("RedA Unloading Failed.!Red Score = " + GameInfo.RedTeam.Score +
                            ";--" + GameInfo.elapse_time);
                    }
                }
            }


            

        }       

        /// <summary>
        /// Applies per-call terrain effects from the two probe points; one probe touching an area
        /// is enough.
        /// </summary>
        private void TestingTrap(DIY_WheelWithArm_RobotEntity robot,
            ref int score, GameRobot GIR, RobotID robID)
        {

            FieldDesigner field = allEntities.CurField;

            double fd = 0.066;

            // Same probe geometry as UpdateUnLoadedScore and IsOutOfField.
            float left_z = (float)(fd * Math.Cos((45 + robot.Rotation.Y) * 3.14159 / 180));
            float right_z = (float)(fd * Math.Cos((-45 + robot.Rotation.Y) * 3.14159 / 180));
            float left_x = (float)(fd * Math.Sin((45 + robot.Rotation.Y) * 3.14159 / 180));
            float right_x = (float)(fd * Math.Sin((-45 + robot.Rotation.Y) * 3.14159 / 180));

            // x1, z1 come from the right offsets and x2, z2 from the left ones, both relative to
            // the field position.
            float x1 = robot.Position.X + right_x - field.Position.X;
            float z1 = robot.Position.Z + right_z - field.Position.Z;

            float x2 = robot.Position.X + left_x - field.Position.X;
            float z2 = robot.Position.Z + left_z - field.Position.Z;

            string team = "Red ";
            if (robID == RobotID.Blue1) team = "Blue ";

            if (field.IsInSwampLand(x2, z2) || field.IsInSwampLand(x1, z1))
            {
                // Speed is cut to 20% while in swamp and goes back to full on the first call with
                // neither probe in it.
                robot.SpeedRatio = 0.2f;

                // The message and sound fire only on the call where the robot enters, while
                // bInSwampland is still false from the previous call.
                if (!GIR.bInSwampland)
                {
                    AddSBInfo(robID, "In Swampland, Speed Resticted", team + "team is driving in swampland. Speed restricted.");
                    if (!bCountDown) PlaySound("Swampland.wav");
                }

                GIR.bInSwampland = true;
            }
            else
            {
                robot.SpeedRatio = 1;
                GIR.bInSwampland = false;
            }

            // Blind areas apply only in the Advanced category and, like the swamp, announce only
            // on entry.
            if (sys_config.Category == RED_StateMachine.CSCategory.Advanced)
            {
                if (field.IsInBlindArea(x2, z2) || field.IsInBlindArea(x1, z1))
                {
                    if (!robot.bInBlindArea)
                    {
                        AddSBInfo(robID, "Position info lost", team + "team position info lost!");
                        if (!bCountDown) PlaySound("BlindZone.wav");
                    }
                    robot.bInBlindArea = true;
                }
                else
                    robot.bInBlindArea = false;

            }

            int TotalOnTreasureScore = GIR.GetTotalGemScore();

            // A robot carrying nothing loses nothing, so the trap test is skipped.
            if (TotalOnTreasureScore == 0) return;

            if (field.IsInTrap(x2, z2) || field.IsInTrap(x1, z1))
            {

                //Reduce the socre
                score -= TotalOnTreasureScore;

                // Example: a robot carrying gems worth 30 loses 30 and has its gems cleared below.
                // On the next call the total is 0 and the early return fires, so it is not charged
                // again while still on the trap.
                AddSBInfo(robID, "In Trap  " + (-TotalOnTreasureScore), team + "team drove in trap. Lose " + TotalOnTreasureScore + " points.");

                if (!bCountDown) PlaySound("Trap.wav");


                if (robID == RobotID.Blue1)
                {
                    myLog.Log.Add("BlueA  In Trap : Blue Score = " + GameInfo.BlueTeam.Score + ";  --" + GameInfo.elapse_time);
                }
                else if (robID == RobotID.Red1)
                {
                    myLog.Log.Add("RedA In Trap : Red Score = " + GameInfo.RedTeam.Score + ";  --" + GameInfo.elapse_time);
                }

                //reset the gem on the robot
                GIR.ClearOnBotGems();

            }

          
         }

        /// <summary>
        /// Per-robot entry point for one update. A null robot or a quit team does nothing.
        /// </summary>
        private void RobotGameInfoUpdate(DIY_WheelWithArm_RobotEntity robot, ref int score, GameRobot GIR, RobotID robID, bool bQuit)
        {
            

            if (robot == null) return;
            if (bQuit) return;
            // In super-team mode nothing is collected or deposited until Blue has teleported. The
            // trap, swamp and field tests below still run.
            bool bPlaying = !(CS.Base.Doc.CSF.bSuperTeam && !GameInfo.BlueTeam.RobA.bTeleported);

            if (bPlaying)
            {

                int totalnum = GIR.GetTotalGemNum();

                // StartSearch runs whether or not the gem was taken, so a robot at MaxLoadGem
                // drops the detection and goes back to searching.
                if (robot.RobSearchState == DIY_WheelWithArm_RobotEntity.SearchState.FoundObj)
                {
                    if (totalnum < allEntities.CurField.field_info.MaxLoadGem)
                        FoundTreasure(robot, ref score, GIR, robID);

                    robot.StartSearch();
                }

                // bUnloadObjectStart works as a per-robot edge detector. It is re-armed on any
                // call not in UnloadingStart, so UnloadTreasureStart runs once per entry into that
                // state, not on every call spent in it.
                if (!(robot.RobSearchState == DIY_WheelWithArm_RobotEntity.SearchState.UnloadingStart))
                {
                    bUnloadObjectStart[(int)robID] = true;
                }


                if (bUnloadObjectStart[(int)robID] &&
                    (robot.RobSearchState == DIY_WheelWithArm_RobotEntity.SearchState.UnloadingStart))
                {
                    bUnloadObjectStart[(int)robID] = false;
                    UnloadTreasureStart(robot, GIR, robID);
                }



                // UnloadingEnd is handled once and then reset by StartSearch.
                if (robot.RobSearchState == DIY_WheelWithArm_RobotEntity.SearchState.UnloadingEnd)
                {
                    UnloadTreasure(robot, ref score, GIR, robID);
                    robot.StartSearch();
                }

                // Both teams' pending deposits are checked on every call, whichever robot was
                // passed in.
                UpdateUnLoadedScore(allEntities.Virtual_Blue, GameInfo.BlueTeam.RobA, ref GameInfo.BlueTeam.Score, RobotID.Blue1);
                UpdateUnLoadedScore(allEntities.Virtual_Red, GameInfo.RedTeam.RobA, ref GameInfo.RedTeam.Score, RobotID.Red1);

            }

            TestingTrap(robot,ref score,GIR,robID);

           
            // Out-of-field penalties do not apply in the Entry category.
            if (sys_config.Category != RED_StateMachine.CSCategory.Entry)
                 TestingOutsideField(robot,ref score, GIR, robID);
        }


        //See the elapses time , display the winner
        private void MyUpdate_RealToVirtualGame_Super()
        {


            // Second-world update for super-team mode. duration is the sum of both phase lengths
            // in minutes, and the game ends once elapsed whole minutes reach it.
            int duration = GameInfo.CompetitionDuration_VR + GameInfo.CompetitionDuration_CS;
            // Signals come from the real robots. Only positive values trigger a teleport, and the
            // value becomes the index into the teleport point table.
            int blue_teleport = allEntities.Real_Blue.GetTeleport();
            int red_teleport  = allEntities.Real_Red.GetTeleport();

            // Nothing runs outside World2, not even the end-of-game check.
            if (GameInfo.game_state != GameState.World2) return;

          
            if (!(GameInfo.elapse_time.Minutes < duration))
            {
                StopRobot_and_EndGame();
            }
            else
            {
                // During the first (CS - CS_Diff) minutes all placement state is reset and any
                // signal is discarded. Example: CS = 5 and CS_Diff = 1 give 240 seconds of ignored
                // signals.
                if (GameInfo.elapse_time.TotalSeconds < (GameInfo.CompetitionDuration_CS - GameInfo.CompetitionDuration_CS_Diff) * 60)
                {
                    PlaceCount_Blue = 0;
                    PlaceCount_Red = 0;
                    blue_teleport = 0;
                    red_teleport = 0;
                    TeleportPosBlue = 0;
                    TeleportPosRed = 0;

                    GameInfo.BlueTeam.RobA.bTeleported = false;
                    GameInfo.RedTeam.RobA.bTeleported = false;

                }

                // Let's go to the Real-World simulation   
                if (CS.Base.Doc.CSF.bSuperTeam)
                {
                    // Blue teleporting pulls Red along: Red's signal is forced to 1, so both
                    // teleport on the same call and Red is placed at TeleportRed[1].
                    if (!GameInfo.BlueTeam.RobA.bTeleported && blue_teleport > 0)
                    {
                        red_teleport = 1;
                    }
                }



                // The 100-point bonus and the stored index are taken only on the first signal,
                // because bTeleported blocks repeats.
                if (!GameInfo.BlueTeam.RobA.bTeleported && blue_teleport > 0)
                {
                    GameInfo.BlueTeam.RobA.bTeleported = true;
                    GameInfo.BlueTeam.Score += 100;
                    AddSBInfo(RobotID.Blue1, "Teleported", "Blue Teleports");
                    PlaySound("Teleport.wav");

                    TeleportPosBlue = blue_teleport;
                }

                if (!GameInfo.RedTeam.RobA.bTeleported && red_teleport > 0)
                {
                    GameInfo.RedTeam.RobA.bTeleported = true;
                    GameInfo.RedTeam.Score += 100;
                    AddSBInfo(RobotID.Red1, "Teleported", "Red Teleports");
                    PlaySound("Teleport.wav");

                    TeleportPosRed = red_teleport;
                }

                // When the CS phase ends, both robots are marked teleported without a bonus. They
                // keep their stored TeleportPos, which stays 0 unless a signal set it after the
                // reset window.
                if (!(GameInfo.elapse_time.Minutes < GameInfo.CompetitionDuration_CS))
                {
                    GameInfo.BlueTeam.RobA.bTeleported = true;
                    GameInfo.RedTeam.RobA.bTeleported = true;
                }



                FieldDesigner field_2 = allEntities.Field2;


                // bInGame is recomputed on every call and set again only for a robot whose AI
                // actually ran.
                GameInfo.BlueTeam.RobA.bInGame = false;
                GameInfo.RedTeam.RobA.bInGame = false;

                // Elapsed seconds for the AI, built from the minute and second components.
                int totaltime = GameInfo.elapse_time.Minutes * 60 + GameInfo.elapse_time.Seconds;

                if (GameInfo.BlueTeam.RobA.bTeleported)
                {
                    // For 12 calls after teleporting, the robot is stopped and re-posed on each
                    // call, holding it at its placement point before the AI takes over.
                    if (PlaceCount_Blue < 12)
                    {
                        allEntities.Virtual_Blue.SetSpeed(0, 0);
                        allEntities.Real_Blue.Stop();
                        allEntities.Real_Blue.SetSpeed(0, 0);



                        PlaceCount_Blue += 1;


                        Vector4 fp = new Vector4(allEntities.Field2.Position.X,
                            0.03f, allEntities.Field2.Position.Z, 0f);

                        // Each TeleportBlue entry holds a field-relative position in X, Y, Z and a
                        // heading in W.
                        Vector4 tp = allEntities.Field2.field_info.TeleportBlue[TeleportPosBlue];

                        // The target point is adjusted by FindNearestPoint_ForPlacing using the
                        // opponent's position, then shifted by the field origin, with the height
                        // fixed at 0.022.
                        Vector3 np = field_2.FindNearestPoint_ForPlacing(new Vector3(tp.X, tp.Y, tp.Z),
                            GetOppoRobotPos(RobotID.Blue1));

                        // A quit team is parked at (1000, 0.01, 1000), which TestingOutsideField
                        // skips because X is over 100.
                        if (GameInfo.BlueTeam.bQuit)
                            allEntities.Virtual_Blue.SetPose(new Vector3(1000f, 0.01f, 1000),
                                new Vector3(0f, 0f, 0f));
                        else
                            allEntities.Virtual_Blue.SetPose(new Vector3(np.X + fp.X, 0.022f, np.Z + fp.Z),
                            new Vector3(0f, tp.W, 0f));

                    }
                    else
                    {
                        // After placement a penalised or quit robot is kept still. Otherwise ExeAI
                        // drives the virtual robot and it counts as in game.
                        if (GameInfo.BlueTeam.RobA.PenaltyTime > 0 || GameInfo.BlueTeam.bQuit)
                        {
                            allEntities.Real_Blue.SetSpeed(0, 0);
                            allEntities.Virtual_Blue.SetSpeed(0, 0);
                        }
                        else
                        {
                            allEntities.Virtual_Blue.ExeAI(totaltime, 0, 1);



                            GameInfo.BlueTeam.RobA.bInGame = true;

                        }
                    }
                }

                if (GameInfo.RedTeam.RobA.bTeleported)
                {
                    // Same 12-call placement hold for Red, using TeleportRed.
                    if (PlaceCount_Red < 12)
                    {
                        allEntities.Virtual_Red.SetSpeed(0, 0);
                        allEntities.Real_Red.Stop();
                        allEntities.Real_Red.SetSpeed(0, 0);


                        PlaceCount_Red += 1;

                        Vector4 fp = new Vector4(allEntities.Field2.Position.X,
                           0.03f, allEntities.Field2.Position.Z, 0f);

                        Vector4 tp = allEntities.Field2.field_info.TeleportRed[TeleportPosRed];
                        Vector3 np = field_2.FindNearestPoint_ForPlacing(new Vector3(tp.X, tp.Y, tp.Z),
                            GetOppoRobotPos(RobotID.Red1));

                        if (!GameInfo.RedTeam.bQuit)
                            allEntities.Virtual_Red.SetPose(new Vector3(np.X + fp.X, 0.022f, np.Z + fp.Z),
                                new Vector3(0f, tp.W, 0f));
                        else
                            allEntities.Virtual_Red.SetPose(new Vector3(1000, 0.010f, 1000), new Vector3(0f, 0f, 0f));
                    }
                    else
                    {
                        if (GameInfo.RedTeam.RobA.PenaltyTime > 0 || GameInfo.RedTeam.bQuit)
                        {
                            allEntities.Real_Red.SetSpeed(0, 0);
                            allEntities.Virtual_Red.SetSpeed(0, 0);
                        }
                        else
                        {
                            allEntities.Virtual_Red.ExeAI(totaltime, 0, 1);



                            GameInfo.RedTeam.RobA.bInGame = true;

                        }
                    }

                }
                else // Super Team for the Start
                {
                    // Only in this super-team variant: before Red teleports, its virtual robot
                    // already runs its AI in the second world, held still in the same way while
                    // penalised or quit.
                    if (GameInfo.RedTeam.RobA.PenaltyTime > 0 || GameInfo.RedTeam.bQuit)
                    {
                        allEntities.Real_Red.SetSpeed(0, 0);
                        allEntities.Virtual_Red.SetSpeed(0, 0);
                    }
                    else
                    {
                        allEntities.Virtual_Red.ExeAI(totaltime, 0, 1);



                        GameInfo.RedTeam.RobA.bInGame = true;

                    }
                }
            }
        }

        //See the elapses time , display the winner
        private void MyUpdate_RealToVirtualGame()
        {
           

            // Same flow as the super-team variant but without its coupling. Each team teleports on
            // its own signal, and a robot that has not teleported is neither placed nor driven
            // here.
            int duration = GameInfo.CompetitionDuration_VR + GameInfo.CompetitionDuration_CS;
            int blue_teleport = allEntities.Real_Blue.GetTeleport();
            int red_teleport  = allEntities.Real_Red.GetTeleport();
           
            if (GameInfo.game_state != GameState.World2) return;

          
            if (!(GameInfo.elapse_time.Minutes < duration))
            {
                StopRobot_and_EndGame();  
            }
            else
            {
                // Same reset window as the super-team variant: signals before (CS - CS_Diff)
                // minutes are zeroed.
                if (GameInfo.elapse_time.TotalSeconds < (GameInfo.CompetitionDuration_CS - GameInfo.CompetitionDuration_CS_Diff) * 60)
                {
                    PlaceCount_Blue = 0;
                    PlaceCount_Red  = 0;
                    blue_teleport = 0;
                    red_teleport  = 0;
                    TeleportPosBlue = 0;
                    TeleportPosRed  = 0;

                    GameInfo.BlueTeam.RobA.bTeleported = false;
                    GameInfo.RedTeam.RobA.bTeleported = false;
                   
                }

                // Let's go to the Real-World simulation            
                if (!GameInfo.BlueTeam.RobA.bTeleported && blue_teleport > 0)
                {
                    GameInfo.BlueTeam.RobA.bTeleported = true;
                    GameInfo.BlueTeam.Score += 100;
                    AddSBInfo(RobotID.Blue1, "Teleported", "Blue Teleports");
                    PlaySound("Teleport.wav");
                    
                    TeleportPosBlue = blue_teleport;
                }

                if (!GameInfo.RedTeam.RobA.bTeleported && red_teleport > 0)
                {
                    GameInfo.RedTeam.RobA.bTeleported = true;
                    GameInfo.RedTeam.Score += 100;
                    AddSBInfo(RobotID.Red1, "Teleported", "Red Teleports");
                    PlaySound("Teleport.wav");

                    TeleportPosRed = red_teleport;
                }

                // The end of the CS phase forces both teleports without the bonus.
                if (!(GameInfo.elapse_time.Minutes < GameInfo.CompetitionDuration_CS))
                {
                    GameInfo.BlueTeam.RobA.bTeleported = true;
                    GameInfo.RedTeam.RobA.bTeleported = true;
                }


              
                FieldDesigner field_2 = allEntities.Field2;               
             
                              
                GameInfo.BlueTeam.RobA.bInGame = false;
                GameInfo.RedTeam.RobA.bInGame = false;

                int totaltime = GameInfo.elapse_time.Minutes * 60 + GameInfo.elapse_time.Seconds; 

                if (GameInfo.BlueTeam.RobA.bTeleported)
                {
                    // Same 12-call placement hold as the super-team variant.
                    if (PlaceCount_Blue < 12)
                    {
                        allEntities.Virtual_Blue.SetSpeed(0, 0);
                        allEntities.Real_Blue.Stop();
                        allEntities.Real_Blue.SetSpeed(0, 0);

                        

                        PlaceCount_Blue += 1;


                        Vector4 fp = new Vector4(allEntities.Field2.Position.X,
                            0.03f, allEntities.Field2.Position.Z, 0f);

                        Vector4 tp = allEntities.Field2.field_info.TeleportBlue[TeleportPosBlue];                      

                        Vector3 np = field_2.FindNearestPoint_ForPlacing(new Vector3(tp.X, tp.Y ,tp.Z),
                            GetOppoRobotPos(RobotID.Blue1));

                        // A quit team is parked far off the field instead of at its teleport
                        // point.
                        if (GameInfo.BlueTeam.bQuit) 
                            allEntities.Virtual_Blue.SetPose(new Vector3(1000f, 0.01f, 1000),
                                new Vector3(0f, 0f, 0f));
                        else 
                            allEntities.Virtual_Blue.SetPose(new Vector3(np.X + fp.X, 0.022f, np.Z + fp.Z),
                            new Vector3(0f, tp.W, 0f));

                    }
                    else
                    {
                        if (GameInfo.BlueTeam.RobA.PenaltyTime > 0 || GameInfo.BlueTeam.bQuit)
                        {
                            allEntities.Real_Blue.SetSpeed(0, 0);
                            allEntities.Virtual_Blue.SetSpeed(0, 0);
                        }
                        else
                        {
                            allEntities.Virtual_Blue.ExeAI(totaltime, 0, 1);

                            

                            GameInfo.BlueTeam.RobA.bInGame = true;
                            
                        }
                    }
                }

                if (GameInfo.RedTeam.RobA.bTeleported)
                {
                    if (PlaceCount_Red < 12)
                    {
                        allEntities.Virtual_Red.SetSpeed(0, 0);
                        allEntities.Real_Red.Stop();
                        allEntities.Real_Red.SetSpeed(0, 0);


                        PlaceCount_Red += 1;    

                        Vector4 fp = new Vector4(allEntities.Field2.Position.X,
                           0.03f, allEntities.Field2.Position.Z, 0f);

                        Vector4 tp = allEntities.Field2.field_info.TeleportRed[TeleportPosRed];
                        Vector3 np = field_2.FindNearestPoint_ForPlacing(new Vector3(tp.X, tp.Y, tp.Z),
                            GetOppoRobotPos(RobotID.Red1));

                        if (!GameInfo.RedTeam.bQuit )
                            allEntities.Virtual_Red.SetPose(new Vector3(np.X + fp.X, 0.022f, np.Z + fp.Z),
                                new Vector3(0f, tp.W, 0f));
                        else
                            allEntities.Virtual_Red.SetPose(new Vector3(1000, 0.010f, 1000), new Vector3(0f, 0f, 0f));
                    }
                    else
                    {
                        // Once placed, Red runs its AI unless penalised or quit; otherwise bInGame
                        // stays false.
                        if (GameInfo.RedTeam.RobA.PenaltyTime > 0 || GameInfo.RedTeam.bQuit)
                        {
                            allEntities.Real_Red.SetSpeed(0, 0);
                            allEntities.Virtual_Red.SetSpeed(0, 0);
                        }
                        else
                        {
                            allEntities.Virtual_Red.ExeAI(totaltime, 0, 1);

                          

                            GameInfo.RedTeam.RobA.bInGame = true;
                            
                        }
                    }
                    
                }                           
            }
        }



    }
}

/*
 * Runs the match lifecycle of the rescue simulator control form: starting, pausing, resuming,
 * stopping and resetting a game, switching between the two fields, and applying relocations,
 * penalties and team quits to the virtual robots. The button handlers at the end call one action
 * each and then UpdateButtons, which derives every control's enabled state and colour from
 * GameInfo.game_state, the chosen world and the quit flags. StartGame, Enter_World1 and
 * Enter_World2 move the state forward; StopRobot_and_EndGame followed by Enter_Ready brings it
 * back to Ready. PauseGame and PlayGame share paused_game_state and GameStart_time, so a resume
 * has to follow a pause.
 */
#define ULTRA_SONIC




using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Robotics.Simulation;
using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Robotics.Simulation.Physics;
using submgr = Microsoft.Dss.Services.SubscriptionManager;

using xna = Microsoft.Xna.Framework;
using CS.Rescue.Lib;
using CS.Base.Doc;
using CS.Rescue.Map;
using CS.Rescue.Properties;
using CSC_RED_SetupForm;



namespace CS.Rescue
{
	public partial class RCJ_ControlForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Asks for confirmation before the window closes; answering No cancels the close, and
		/// answering Yes disposes game_controlers when it exists.
		/// </summary>
		void RCJ_ControlForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (MessageBox.Show("Quit CSR Simulator?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.No)
			{
				e.Cancel = true;
			}

			else
				if (game_controlers != null)
					game_controlers.Dispose();
		}


		/// <summary>
		/// A game that has ended is first brought back to Ready, which saves and clears the log and
		/// resets gems and robot poses, so each new game starts from a fresh state.
		/// </summary>
		void StartGame()
		{
			if (GameInfo.game_state == GameState.GameEnd)
				Enter_Ready();

			if (GameInfo.World == GameWorld.World1)
			{
				Enter_World1();
			}
			else
			{
				// In a CoSpace game, cancelling the real-robot configuration dialog returns before
				// any logging, timing or scoreboard change, so the game never leaves its current
				// state.
				if (GameInfo.bCoSpaceGame)
				{
					RealbotConfigForm dlgRealbotCfg = new RealbotConfigForm(allEntities);
					dlgRealbotCfg.ShowDialog();
					if (dlgRealbotCfg.DialogResult == DialogResult.Cancel)
						return;
					
					PB_VirtualBlue_Click(null, null);
					// Each real robot is stopped and then played, so it restarts from a stopped
					// state; the teleport flags are cleared for the new game.
					allEntities.Real_Blue.Stop();
					allEntities.Real_Red.Stop();
					allEntities.Real_Blue.Play();
					allEntities.Real_Red.Play();

					GameInfo.BlueTeam.RobA.bTeleported = false;
					GameInfo.RedTeam.RobA.bTeleported = false;
				}

				myLog.Log.Add("Single Virtual Competition(Blue Team:" + GameInfo.BlueTeam.Name + "; Red Team:" + GameInfo.RedTeam.Name + ")");
				myLog.Log.Add("Red Game Start:Red Score = " + GameInfo.RedTeam.Score + ";--" + GameInfo.elapse_time);
				myLog.Log.Add("Blue Game Start:Blue Score = " + GameInfo.BlueTeam.Score + ";--" + GameInfo.elapse_time);


				ResetGems(allEntities.CurField);
				GameInfo.GameStart_time = System.DateTime.Now;
				// Subtracting Now from Now gives a zero or almost zero TimeSpan, which restarts
				// the elapsed-time count at the same moment as GameStart_time.
				GameInfo.elapse_time = System.DateTime.Now - System.DateTime.Now;

				Enter_World2();

				// Enter_World2 has just placed the virtual robots at their field 2 poses, so this
				// move to (1000, 0, 1000) must come after it or it would be overwritten; with a
				// super team the red virtual robot stays where it is.
				if (GameInfo.bCoSpaceGame)
				{
					allEntities.Virtual_Blue.SetPose(new Vector3(1000, 0, 1000), new Vector3(0, 0, 0));
					if (!CSF.bSuperTeam)
						allEntities.Virtual_Red.SetPose(new Vector3(1000, 0, 1000), new Vector3(0, 0, 0));
				}
			}

			// Each start clears the scoreboard and then posts the start entries for both teams,
			// which are also spoken through Speaking.
			SBInfoRec.Clear();
			AddSBInfo(RobotID.Blue1, "Start  +100", "Blue team start game 100 points");
			AddSBInfo(RobotID.Red1, "Start  +100", "Red team start game 100 points");

			GameInfo.RedTeam.bQuit = false;
			GameInfo.BlueTeam.bQuit = false;

			UpdateButtons();
		}

		/// <summary>
		/// Adds one line to the scoreboard record for the given robot and passes the longer
		/// sentence to Speaking.
		/// </summary>
		void AddSBInfo(RobotID rID, string sw_info, string sp_info)
		{
			SBInfoRec.Add(new SBInfoItem(rID, sw_info));

			Speaking(sp_info);
		}

		/// <summary>
		/// Sets both wheel speeds to zero on each robot. The motion commands end but the robots
		/// stay loaded.
		/// </summary>
		void StopAllRobots()
		{
			if (allEntities.Real_Blue != null)
				allEntities.Real_Blue.SetSpeed(0, 0);
			if (allEntities.Real_Blue != null)
				allEntities.Real_Red.SetSpeed(0, 0);
			allEntities.Virtual_Blue.SetSpeed(0, 0);
			allEntities.Virtual_Red.SetSpeed(0, 0);
		}

		/// <summary>
		/// Resuming from Pause moves GameStart_time back by the saved elapsed time, so the clock
		/// continues from where it stopped; for example, 90 s elapsed gives a start time of Now
		/// minus 90 s. The state before the pause is then restored.
		/// </summary>
		void PlayGame()
		{
			if (GameInfo.game_state == GameState.Pause)
			{
				GameInfo.GameStart_time = System.DateTime.Now - GameInfo.elapse_time;
				GameInfo.game_state = paused_game_state;

				// In a CoSpace game, a real robot is played again only if it has not been
				// teleported.
				if (GameInfo.bCoSpaceGame)
				{
					if (!GameInfo.BlueTeam.RobA.bTeleported)
						allEntities.Real_Blue.Play();
					if (!GameInfo.RedTeam.RobA.bTeleported)
						allEntities.Real_Red.Play();
				}
			}
			else
			{
				// Outside Pause a new game is started; with a super team the real robots are
				// stopped first.
				if (CSF.bSuperTeam)
				{
					PB_VirtualBlue_Click(null, null);
					if (allEntities.Real_Blue != null)
						allEntities.Real_Blue.Stop();
					if (allEntities.Real_Blue != null)
						allEntities.Real_Red.Stop();					
				}
				StartGame();
			}
		}
		/// <summary>
		/// The current state is saved in paused_game_state before being replaced by Pause, and
		/// PlayGame later restores it.
		/// </summary>
		void PauseGame()
		{
			StopAllRobots();

			// Real robots are paused only when a CoSpace game is on field 2.
			if (GameInfo.bCoSpaceGame && GameInfo.World == GameWorld.World2)
			{
				allEntities.Real_Blue.Pause();
				allEntities.Real_Red.Pause();
			}

			paused_game_state = GameInfo.game_state;
			GameInfo.game_state = GameState.Pause;
		}

		/// <summary>
		/// The virtual robots' AI is unloaded before they are stopped. After that the state is set
		/// to GameEnd and the buttons are refreshed.
		/// </summary>
		void StopRobot_and_EndGame()
		{
			if (allEntities.Real_Blue != null)
				allEntities.Real_Blue.Stop();
			if (allEntities.Real_Blue != null)
				allEntities.Real_Red.Stop();
			iGameEndCount = 32;
			allEntities.Virtual_Blue.UnLoadAI();
			allEntities.Virtual_Red.UnLoadAI();
			StopAllRobots();

			GameInfo.game_state = GameState.GameEnd;

			UpdateButtons();
		}

		/// <summary>
		/// Returns the game to Ready: it stops the robots, saves and clears the log, resets the
		/// game info and gems, and puts the robots back at their start positions.
		/// </summary>
		void Enter_Ready()
		{
			StopAllRobots();

			// A non-empty log is saved as XML in the log folder, named from the current day,
			// month, year, hour, minute and second, for example Competition-5-3-2021-14-7-9.xml.
			// The fields are not zero padded.
			if (myLog.Log.Count > 0)
			{
				string fol = CSF.Get(CSFolder.LOG);

				ObjectXMLSerializer<CompetitionLog>.Save(myLog, fol + "Competition-" +
					DateTime.Now.Day.ToString() + "-" +
					DateTime.Now.Month.ToString() + "-" +
					DateTime.Now.Year.ToString() + "-" +
					DateTime.Now.Hour.ToString() + "-" +
					DateTime.Now.Minute.ToString() + "-" +
					DateTime.Now.Second.ToString() + ".xml");
			}

			myLog.Log.Clear();

			SBInfoRec.Clear();
			GameInfo.game_state = GameState.Ready;
			GameInfo.InitGameInfo();

			ResetGems(allEntities.CurField);
			InitRobotStartPosition(allEntities.Field1);
			InitRobotStartPosition(allEntities.Field2);

			// CoSpace games and games set to World2 show field 2, and all others show field 1.
			if (GameInfo.bCoSpaceGame || GameInfo.World == GameWorld.World2)
				LoakAtField(2);
			else
				LoakAtField(1);

			// In the Developer category the agents keep their current poses instead of being
			// reset.
			if (sys_config.Category != RED_StateMachine.CSCategory.Developer)
				foreach (IAgent agent in allEntities.IAgents)
					agent.ResetPose();
		}
		/// <summary>
		/// Returns true only when the user confirms, so the caller can skip its own follow-up steps
		/// on a No.
		/// </summary>
		private bool StopGame()
		{
			if (MessageBox.Show("Stop?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				StopRobot_and_EndGame();
				Enter_Ready();
				return true;
			}
			return false;
		}
		void ResetGame()
		{
			if (MessageBox.Show("Reset?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				StopRobot_and_EndGame();
				Enter_Ready();
			}
		}
		/// <summary>
		/// Starts play on field 1: it logs the teams and starting scores, resets gems and the
		/// clock, and makes Field1 the current field.
		/// </summary>
		void Enter_World1()
		{
			GameInfo.game_state = GameState.World1;
			myLog.Log.Add("CoSpace Competition(Blue Team:" + GameInfo.BlueTeam.Name + "; Red Team:" + GameInfo.RedTeam.Name + ")");
			myLog.Log.Add("Red Game Start:Red Score = " + GameInfo.RedTeam.Score + ";--" + GameInfo.elapse_time);
			myLog.Log.Add("Blue Game Start:Blue Score = " + GameInfo.BlueTeam.Score + ";--" + GameInfo.elapse_time);

			ResetGems(allEntities.CurField);
			GameInfo.GameStart_time = System.DateTime.Now;
			GameInfo.elapse_time = System.DateTime.Now - System.DateTime.Now;
			pB_GamePlay.Enabled = false;
			pB_AI.Enabled = false;
			allEntities.CurField = allEntities.Field1;

			pB_GameStop.Enabled = true;
			pB_GamePause.Enabled = true;

			UpdateButtons();
			UpdateMapBKImage();
		}
		/// <summary>
		/// Starts play on field 2: it prepares both robots for the virtual game and moves them to
		/// their stored field 2 poses through LoakAtField.
		/// </summary>
		void Enter_World2()
		{
			GameInfo.game_state = GameState.World2;
			GameInfo.BlueTeam.RobA.InitForVirtualGame();
			GameInfo.RedTeam.RobA.InitForVirtualGame();

			LoakAtField(2);

			UpdateButtons();
		}
		/// <summary>
		/// Moves the camera and both virtual robots to field 1 or field 2. Any other fid changes no
		/// robot and only updates the camera and map.
		/// </summary>
		void LoakAtField(int fid)
		{
			CameraView new_camera = new CameraView();
			Vector3 offset = new Vector3(0, 0, 0);//z-axis should be reversed.

			// AI pose updates are switched off first and switched on again only for field 2 in the
			// Competition category, so field 1 never ends with them on.
			allEntities.Virtual_Blue.SetAIPoseUpdate(false);
			allEntities.Virtual_Red.SetAIPoseUpdate(false);

			if (fid == 1)
			{
				FieldDesigner fld = allEntities.Field1;

				// A missing field returns early and skips the camera and map update as well.
				if (fld == null)
					return;

				// The offset passed to the robots is the field centre in world coordinates, with Z
				// negated; for example, a 240 by 180 field at position (10, 0, 5) gives (130, 0,
				// -85).
				Vector3 fieldOffset = new Vector3(
					fld.field_info.Dimension.X / 2,
					0,
					-fld.field_info.Dimension.Y / 2);
				fieldOffset += new Vector3(fld.Position.X, fld.Position.Y, fld.Position.Z);
				allEntities.Virtual_Blue.SetFieldOffset(fieldOffset);
				allEntities.Virtual_Red.SetFieldOffset(fieldOffset);

				allEntities.Virtual_Blue.SetPose(GameInfo.BlueTeam.RobA.PosInFld1 + offset, GameInfo.BlueTeam.RobA.RotInFld1);
				allEntities.Virtual_Red.SetPose(GameInfo.RedTeam.RobA.PosInFld1 + offset, GameInfo.RedTeam.RobA.RotInFld1);

				allEntities.CurField = allEntities.Field1;
			}

			if (fid == 2)
			{
				FieldDesigner fld = allEntities.Field2;

				if (fld == null)
					return;

				Vector3 fieldOffset = new Vector3(
					fld.field_info.Dimension.X / 2,
					0,
					-fld.field_info.Dimension.Y / 2);
				fieldOffset += new Vector3(fld.Position.X, fld.Position.Y, fld.Position.Z);
				allEntities.Virtual_Blue.SetFieldOffset(fieldOffset);
				allEntities.Virtual_Red.SetFieldOffset(fieldOffset);

				allEntities.Virtual_Blue.SetPose(GameInfo.BlueTeam.RobA.PosInFld2 + offset, GameInfo.BlueTeam.RobA.RotInFld2);
				allEntities.Virtual_Red.SetPose(GameInfo.RedTeam.RobA.PosInFld2 + offset, GameInfo.RedTeam.RobA.RotInFld2);

				if(sys_config.Category == RED_StateMachine.CSCategory.Competition)
				{
					allEntities.Virtual_Blue.SetAIPoseUpdate(true);
					allEntities.Virtual_Red.SetAIPoseUpdate(true);
				}

				allEntities.CurField = allEntities.Field2;
			}

			// The camera and map background follow the fid that was requested.
			allEntities.ViewUpdater.FieldID = fid;
			allEntities.ViewUpdater.UpdateCameraView();
			UpdateMapBKImage();
		}
		/// <summary>
		/// Shows a selected label in green and any other in white. Disabled or hidden labels are
		/// skipped, so they keep the colour they had before.
		/// </summary>
		private void UpdateLable(Label myLable, bool bSel)
		{
			if (myLable.Enabled == false)
				return;
			if (myLable.Visible == false)
				return;

			if (bSel)
			{
				myLable.ForeColor = Color.FromArgb(60, 220, 60);
				return;
			}

			myLable.ForeColor = Color.FromArgb(255, 255, 255);
		}

		private void UpdatePicBt(PictureBox PB, Bitmap PicEnabled, Bitmap PicDisabled)
		{
			if (PB.Enabled)
				PB.Image = PicEnabled;
			else
				PB.Image = PicDisabled;
		}
		/// <summary>
		/// Every control is first enabled, and then switched off according to the state. The blocks
		/// are applied in order and each can only disable, so a control stays enabled only if no
		/// block matches it.
		/// </summary>
		void UpdateButtons()
		{
			//StopButtons

			lb_Blue_Load.Enabled =
			lb_Blue_Relocate.Enabled =
			lb_Blue_Quit.Enabled =
			lb_Red_Load.Enabled =
			lb_Red_Relocate.Enabled =
			lb_Red_Quit.Enabled =
			lb_GameVirtual.Enabled =
			lb_GameCoSpace.Enabled =
			lb_GamePenalty.Enabled =
			pB_GamePlay.Enabled =
			pB_GamePause.Enabled =
			pB_GameStop.Enabled =
			pB_AI.Enabled =
			pB_AIDebug.Enabled =
			pB_GameReset.Enabled =
			lb_WorldA.Enabled =
			lb_WorldB.Enabled =
			picJoystickA.Enabled =
			true;

			/////////////////////////////////////////////////////
			//Disbale part
			//Game state
			if (GameInfo.game_state == GameState.World1 || GameInfo.game_state == GameState.World2)
			{
				// While a world is being played, loading, mode and world selection, Play, AI
				// editing and the joystick are all locked.
				lb_Blue_Load.Enabled =
				lb_Red_Load.Enabled =
				lb_GameVirtual.Enabled =
				lb_GameCoSpace.Enabled =
				pB_GamePlay.Enabled =
				pB_AI.Enabled =
				lb_WorldA.Enabled =
				lb_WorldB.Enabled =
				picJoystickA.Enabled =
				false;
			}

			if (GameInfo.game_state == GameState.Pause)
			{
				lb_Blue_Load.Enabled =
				lb_Red_Load.Enabled =
				lb_GameVirtual.Enabled =
				lb_GameCoSpace.Enabled =
				pB_GamePause.Enabled =
				pB_AI.Enabled =
				lb_WorldA.Enabled =
				lb_WorldB.Enabled =
				false;
			}

			// In Ready or GameEnd, the controls that need a running game are disabled and any open
			// debug window is closed.
			if (GameInfo.game_state == GameState.Ready ||
				 GameInfo.game_state == GameState.GameEnd)
			{
				if(sys_config.Category== RED_StateMachine.CSCategory.Developer)
					lb_GameCoSpace.Enabled = false;

				lb_GamePenalty.Enabled =
				pB_GamePause.Enabled =
				pB_GameStop.Enabled =
				pB_AIDebug.Enabled =
					false;

				if (RobotDebugForm.IsHandleCreated && !RobotDebugForm.IsDisposed)
				{
					RobotDebugForm.Close();
				}

				if (GameInfo.bCoSpaceGame)
					lb_WorldA.Enabled = false;
			}


			// Once a team has quit, its load, relocate and quit labels stay disabled.
			if (GameInfo.BlueTeam.bQuit)
			{
				lb_Blue_Load.Enabled =
					lb_Blue_Relocate.Enabled =
					lb_Blue_Quit.Enabled =
					false;
			}

			if (GameInfo.RedTeam.bQuit)
			{
				lb_Red_Load.Enabled =
					lb_Red_Relocate.Enabled =
					lb_Red_Quit.Enabled =
					false;
			}

			/////////////////////////////////////////////////////
			//change background color part
			//StopButtons

			UpdateLable(lb_Blue_Load, false);
			UpdateLable(lb_Blue_Relocate, false);
			UpdateLable(lb_Blue_Quit, false);
			UpdateLable(lb_Red_Load, false);
			UpdateLable(lb_Red_Relocate, false);
			UpdateLable(lb_Red_Quit, false);

			if (GameInfo.bCoSpaceGame)
			{
				UpdateLable(lb_GameVirtual, false);
				UpdateLable(lb_GameCoSpace, true);
			}
			else
			{
				UpdateLable(lb_GameVirtual, true);
				UpdateLable(lb_GameCoSpace, false);
			}

			UpdateLable(lb_GamePenalty, false);

			if (GameInfo.World == GameWorld.World1)
			{
				UpdateLable(lb_WorldA, true);
				UpdateLable(lb_WorldB, false);
			}
			else
			{
				UpdateLable(lb_WorldA, false);
				UpdateLable(lb_WorldB, true);
			}

			// Each picture button's image follows the enabled state set above, so this must run
			// after all the enabling and disabling.
			UpdatePicBt(pB_GamePlay, Resources.Game_Play_Normal, Resources.Game_Play_Disable);
			UpdatePicBt(pB_GamePause, Resources.Game_Pause_Normal, Resources.Game_Pause_Disable);
			UpdatePicBt(pB_GameStop, Resources.Game_Stop_Normal, Resources.Game_Stop_Disable);
			UpdatePicBt(pB_AI, Resources.Game_AI_Normal, Resources.Game_AI_Disable);
			UpdatePicBt(pB_AIDebug, Resources.Game_Debug_Normal, Resources.Game_Debug_Disable);
			UpdatePicBt(pB_GameReset, Resources.Game_Reset_Normal, Resources.Game_Reset_Disable);
		}
		/// <summary>
		/// The dialog starts with the current files. AIFile is stored before loading, but the
		/// image-processing file and team name are updated only when LoadAI succeeds. Any exception
		/// is shown in a message box.
		/// </summary>
		private void LoadAI_BLueA()
		{
			try
			{
				LoadAIForm dlg = new LoadAIForm(GameInfo.BlueTeam.RobA.AIFile, GameInfo.BlueTeam.RobA.ImageProcessFile);
				dlg.SetTitle("Load AI --- Virtual Blue");

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					GameInfo.BlueTeam.RobA.AIFile = dlg.AIFile;
					if (!allEntities.Virtual_Blue.LoadAI(GameInfo.BlueTeam.RobA.AIFile))
					{
						MessageBox.Show("Failed to Load " + GameInfo.BlueTeam.RobA.AIFile + ".");
						return;
					}
					GameInfo.BlueTeam.RobA.ImageProcessFile = dlg.ImageProcessFile;
					GameInfo.BlueTeam.Name = allEntities.Virtual_Blue.GetTeamName();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// Works the same way as LoadAI_BLueA for the red virtual robot.
		/// </summary>
		private void LoadAI_RedA()
		{
			try
			{
				LoadAIForm dlg = new LoadAIForm(GameInfo.RedTeam.RobA.AIFile, GameInfo.RedTeam.RobA.ImageProcessFile);
				dlg.SetTitle("Load AI --- Virtual Red");

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					GameInfo.RedTeam.RobA.AIFile = dlg.AIFile;
					if (!allEntities.Virtual_Red.LoadAI(GameInfo.RedTeam.RobA.AIFile))
					{
						MessageBox.Show("Failed to Load " + GameInfo.RedTeam.RobA.AIFile + ".");
						return;
					}
					GameInfo.RedTeam.RobA.ImageProcessFile = dlg.ImageProcessFile;
					GameInfo.RedTeam.Name = allEntities.Virtual_Red.GetTeamName();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// Saves the robots' poses on the field being left and then shows the target field.
		/// Choosing World1 saves into the field 2 slot, and choosing World2 saves into the field 1
		/// slot.
		/// </summary>
		private void SelectWorld()
		{
			if (GameInfo.World == GameWorld.World1)
			{
				// A robot outside the current field keeps its previously stored pose for that
				// field.
				if (!IsOutOfField(allEntities.Virtual_Blue, allEntities.CurField))
				{
					GameInfo.BlueTeam.RobA.PosInFld2 = allEntities.Virtual_Blue.Position;
					GameInfo.BlueTeam.RobA.RotInFld2 = allEntities.Virtual_Blue.Rotation;
				}
				if (!IsOutOfField(allEntities.Virtual_Red, allEntities.CurField))
				{
					GameInfo.RedTeam.RobA.PosInFld2 = allEntities.Virtual_Red.Position;
					GameInfo.RedTeam.RobA.RotInFld2 = allEntities.Virtual_Red.Rotation;
				}
				LoakAtField(1);
			}

			if (GameInfo.World == GameWorld.World2)
			{
				if (!IsOutOfField(allEntities.Virtual_Blue, allEntities.CurField))
				{
					GameInfo.BlueTeam.RobA.PosInFld1 = allEntities.Virtual_Blue.Position;
					GameInfo.BlueTeam.RobA.RotInFld1 = allEntities.Virtual_Blue.Rotation;
				}
				if (!IsOutOfField(allEntities.Virtual_Red, allEntities.CurField))
				{
					GameInfo.RedTeam.RobA.PosInFld1 = allEntities.Virtual_Red.Position;
					GameInfo.RedTeam.RobA.RotInFld1 = allEntities.Virtual_Red.Rotation;
				}
				LoakAtField(2);
			}
		}
		/// <summary>
		/// In the AI category only a hint is shown. Otherwise both AIs are unloaded, and both forms
		/// drop TopMost and are hidden so the modal state-machine editor can be used; they are
		/// restored after it closes.
		/// </summary>
		private void EditAI()
		{
			if(sys_config.Category == RED_StateMachine.CSCategory.AI)
			{
				MessageBox.Show("Please use the template at 'MRDS Folder\\CS\\User\\Rescue\\CSR_AI\\' to write your AI code.");
			}
			else
			{
				allEntities.Virtual_Red.UnLoadAI();
				allEntities.Virtual_Blue.UnLoadAI();

				scoreForm.TopMost = false;
				this.TopMost = false;
				scoreForm.Hide();
				this.Hide();

				RED_StateMachine.RED_StateMachineForm dlg = new RED_StateMachine.RED_StateMachineForm(AIString,
					sys_config.RDI_File, sys_config.Category, sys_config.BotType);
				dlg.ShowDialog();

				scoreForm.TopMost = true;
				this.TopMost = true;

				scoreForm.Show();
				this.Show();
			}
		}
		/// <summary>
		/// Moves the robot to the reset point that FindNearestResetPoint returns and freezes it.
		/// The search uses field-local coordinates, so the field's X and Z position is subtracted
		/// first and added back afterwards.
		/// </summary>
		void PanaltyRobot(DIY_WheelWithArm_RobotEntity rob, RobotID robID, ref int PenaltyTime, string RobStr)
		{			
			FieldDesigner fld = this.allEntities.CurField;
			Vector3 offset = new Vector3(this.allEntities.CurField.Position.X, 0, this.allEntities.CurField.Position.Z);

			// The returned Vector4 holds the new position in X, Y and Z, and the yaw in W, which
			// is applied as a rotation about the Y axis.
			Vector4 newPosRot = fld.FindNearestResetPoint(rob.Position - offset, rob.Rotation,
				GetOppoRobotPos(robID), false);
			rob.SetPose(new Vector3(newPosRot.X, newPosRot.Y, newPosRot.Z) + offset,
				new Vector3(0, newPosRot.W, 0));
			// Sets the freeze in update ticks: 9000 ms divided by MyUpdate.Interval, using integer
			// division. For example, an interval of 50 ms gives 180 ticks.
			PenaltyTime = (1000 * 9) / MyUpdate.Interval;

			// Any gem unloading in progress is cancelled, and the replacement time is recorded for
			// the penalised robot's team.
			if (robID == RobotID.Blue1)
			{
				GameInfo.BlueTeam.RobA.bUnloadingGem = false;
				GameInfo.BlueTeam.RobA.LastReplace_Time = DateTime.Now;
			}
			else
			{
				GameInfo.RedTeam.RobA.bUnloadingGem = false;
				GameInfo.RedTeam.RobA.LastReplace_Time = DateTime.Now;
			}

			if (robID == RobotID.Blue1)
				AddSBInfo(robID, "Penalty, Frozen 10sec", "Blue team penalty. Frozen 10 seconds.");
			else
				AddSBInfo(robID, "Penalty, Frozen 10sec", "Red team penalty. Frozen 10 seconds.");
		}

		/// <summary>
		/// PenaltyTime is passed by ref, so the tick count is written straight into that team's
		/// robot record.
		/// </summary>
		void Penalty_Red()
		{
			PanaltyRobot(allEntities.Virtual_Red, RobotID.Red1, ref GameInfo.RedTeam.RobA.PenaltyTime, "Red");
		}

		void Penalty_Blue()
		{
			PanaltyRobot(allEntities.Virtual_Blue, RobotID.Blue1, ref GameInfo.BlueTeam.RobA.PenaltyTime, "Blue");
		}

		/// <summary>
		/// LastReplace_Time is set even when the user declines. Without the dialog, the relocation
		/// happens directly and no freeze time is set.
		/// </summary>
		void Relocate_BlueA(bool bShowDialog)
		{
			GameInfo.BlueTeam.RobA.LastReplace_Time = DateTime.Now;

			FieldDesigner fld = this.allEntities.CurField;
			DIY_WheelWithArm_RobotEntity rob = this.allEntities.Virtual_Blue;
			RobotID robID = RobotID.Blue1;
			GameRobot gameRob = GameInfo.BlueTeam.RobA;

			Vector3 offset = new Vector3(this.allEntities.CurField.Position.X, 0, this.allEntities.CurField.Position.Z);

			if (bShowDialog == false ||
				MessageBox.Show("Virtual Blue : Relocate?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				Vector4 newPosRot = fld.FindNearestResetPoint(rob.Position - offset, rob.Rotation,
					this.GetOppoRobotPos(robID), true);

				rob.SetPose(new Vector3(newPosRot.X, newPosRot.Y, newPosRot.Z) + offset,
					new Vector3(0, newPosRot.W, 0));

				// A relocation during an unload is recorded as a failed deposit, and any other
				// relocation as a lack of progress; both go to the scoreboard and the log.
				if (gameRob.bUnloadingGem)
				{
					AddSBInfo(RobotID.Blue1, "Deposited unsuccessfully", "Blue team deposited unsucessfully");
					myLog.Log.Add("BlueA Unloading Failed.!Blue Score = " + GameInfo.BlueTeam.Score + ";--" + GameInfo.elapse_time);
				}
				else
				{
					AddSBInfo(RobotID.Blue1, "Relocated", "Blue team Relocated");
					myLog.Log.Add("BlueA Lack of Progress!Blue Score = " + GameInfo.BlueTeam.Score + ";--" + GameInfo.elapse_time);
				}

				if (bShowDialog)
				{
					gameRob.PenaltyTime = (1000 * 9) / MyUpdate.Interval;
				}

				gameRob.bUnloadingGem = false;
				// The unloading flag is cleared and the robot's search is restarted after it is
				// moved.
				rob.StartSearch();
			}
		}

		/// <summary>
		/// Works the same way as Relocate_BlueA for the red virtual robot.
		/// </summary>
		void Relocate_RedA(bool bShowDialog)
		{
			GameInfo.RedTeam.RobA.LastReplace_Time = DateTime.Now;

			FieldDesigner fld = this.allEntities.CurField;
			DIY_WheelWithArm_RobotEntity rob = this.allEntities.Virtual_Red;
			RobotID robID = RobotID.Red1;
			GameRobot gameRob = GameInfo.RedTeam.RobA;

			Vector3 offset = new Vector3(this.allEntities.CurField.Position.X, 0, this.allEntities.CurField.Position.Z);

			if (bShowDialog == false ||
				MessageBox.Show("Virtual Red : Relocate?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				Vector4 newPosRot = fld.FindNearestResetPoint(rob.Position - offset, rob.Rotation,
					this.GetOppoRobotPos(robID), true);

				rob.SetPose(new Vector3(newPosRot.X, newPosRot.Y, newPosRot.Z) + offset,
					new Vector3(0, newPosRot.W, 0));

				if (gameRob.bUnloadingGem)
				{
					AddSBInfo(RobotID.Red1, "Deposited unsuccessfully", "Red team deposited unsucessfully");
					myLog.Log.Add("RedA Unloading Failed.!Red Score = " + GameInfo.RedTeam.Score + ";--" + GameInfo.elapse_time);
				}
				else
				{
					AddSBInfo(RobotID.Red1, "Relocated", "Red team Relocated");
					myLog.Log.Add("RedA Lack of Progress!Red Score = " + GameInfo.RedTeam.Score + ";--" + GameInfo.elapse_time);
				}

				if (bShowDialog)
				{
					gameRob.PenaltyTime = (1000 * 9) / MyUpdate.Interval;
				}

				gameRob.bUnloadingGem = false;
				rob.StartSearch();
			}
		}
		/// <summary>
		/// A new debug window is created only when the current one has no handle, for example after
		/// UpdateButtons has closed it in Ready or GameEnd.
		/// </summary>
		void ShowDebugInfo()
		{
			if (RobotDebugForm.IsHandleCreated == false)
			{
				RobotDebugForm = new RobotDebugInfo();
				RobotDebugForm.Show();
			}
		}


		/// <summary>
		/// Once confirmed, the red team is marked as quit and its virtual robot is moved to a fixed
		/// point. The robot keeps its rotation.
		/// </summary>
		void QuitRed()
		{
			if (MessageBox.Show("Red team : Quit?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				GameInfo.RedTeam.bQuit = true;
				allEntities.Virtual_Red.SetPose(new Vector3(100, 0.2f, 100), allEntities.Virtual_Red.Rotation);
			}
		}
		/// <summary>
		/// Works the same way as QuitRed, but the blue robot is placed one unit from red's point in
		/// X.
		/// </summary>
		void QuitBlue()
		{
			if (MessageBox.Show("Blue team : Quit?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				GameInfo.BlueTeam.bQuit = true;
				allEntities.Virtual_Blue.SetPose(new Vector3(99, 0.2f, 100), allEntities.Virtual_Blue.Rotation);
			}

		}


		private void pB_GamePlay_Click(object sender, EventArgs e)
		{
			PlayGame();
			this.UpdateButtons();
		}

		private void pB_GamePause_Click(object sender, EventArgs e)
		{
			PauseGame();
			this.UpdateButtons();
		}

		/// <summary>
		/// When the user declines the stop, the method returns without refreshing the buttons or
		/// unloading the AIs.
		/// </summary>
		private void pB_GameStop_Click(object sender, EventArgs e)
		{
			if (!StopGame())
				return;
			this.UpdateButtons();

			if (allEntities.Virtual_Red != null)
				allEntities.Virtual_Red.UnLoadAI();
			if (allEntities.Virtual_Blue != null)
				allEntities.Virtual_Blue.UnLoadAI();
		}

		private void pB_GameReset_Click(object sender, EventArgs e)
		{
			ResetGame();
			this.UpdateButtons();
		}

		/// <summary>
		/// Both AIs are unloaded here, before EditAI runs, and the button states are refreshed
		/// after the editor closes.
		/// </summary>
		private void pB_AI_Click(object sender, EventArgs e)
		{
			PB_VirtualBlue_Click(null, null);

			if (allEntities.Virtual_Blue != null)
				allEntities.Virtual_Blue.UnLoadAI();
			if (allEntities.Virtual_Red != null)
				allEntities.Virtual_Red.UnLoadAI();

			EditAI();

			this.UpdateButtons();
		}

		private void pB_AIDebug_Click(object sender, EventArgs e)
		{
			ShowDebugInfo();
			this.UpdateButtons();
		}

		/// <summary>
		/// After an AI load, any open colour definition window is closed and its reference cleared,
		/// so a new one can be created later.
		/// </summary>
		private void lb_Blue_Load_Click(object sender, EventArgs e)
		{
			LoadAI_BLueA();
			this.UpdateButtons();

			if(ColorDef_Form != null)
			{
				ColorDef_Form.Close();
				ColorDef_Form = null;
			}
		}

		private void lb_Red_Load_Click(object sender, EventArgs e)
		{
			LoadAI_RedA();
			this.UpdateButtons();

			if (ColorDef_Form != null)
			{
				ColorDef_Form.Close();
				ColorDef_Form = null;
			}
		}

		/// <summary>
		/// The click path always asks for confirmation, so a confirmed relocation also sets the
		/// freeze time.
		/// </summary>
		private void lb_Blue_Relocate_Click(object sender, EventArgs e)
		{
			Relocate_BlueA(true);
			this.UpdateButtons();
		}

		private void lb_Red_Relocate_Click(object sender, EventArgs e)
		{
			Relocate_RedA(true);
			this.UpdateButtons();
		}


	};
} //namespace

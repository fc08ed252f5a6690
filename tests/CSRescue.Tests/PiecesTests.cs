/*
 * Tests gem scoring, game-pad polling, the wandering agent, the score board and the penalty dialog
 * by driving those classes directly. Several results depend on static state: GameInfo.game_state,
 * the team names and scores, and the DirectInput device list. Each test sets the state it relies
 * on before making its calls. The game-pad test restores the device list in a finally block, so
 * later tests start with no devices attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Robotics.Input;
using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Xna.Framework;
using CS.Rescue.Lib;
using CS.Rescue.Map;
using Xunit;

namespace CS.Rescue.Tests
{
    public class PiecesTests
    {
        /// <summary>
        /// Builds a robot that holds one 10-point gem per character, in order: 'R' is red, 'G' is
        /// green and any other character is blue, so "RGB" gives red, green, blue, each worth 10.
        /// </summary>
        static GameRobot RobotWith(string gems)
        {
            GameRobot robot = new GameRobot();
            foreach (char c in gems)
                robot.LoadOneGem(10, c == 'R' ? GemType.RedGem : c == 'G' ? GemType.GreenGem : GemType.BlueGem);
            return robot;
        }

        /// <summary>
        /// Each row pairs a world with a robot and its gems. In World1 the pay lands in reward with
        /// score 0, and the sequence lists the gems spent in colour order: "RRRGGGBBB" pays 180 for
        /// two sets and spends "RRGGBB", leaving one gem of each colour. In World2 the pay lands in
        /// score with reward 0, a single set reports an empty sequence, and "BGR" shows that order
        /// does not matter. Blue1 gets Super1 or Super3 and Red1 gets Super2 or Super4. Type -1
        /// with no pay means there is no full set: "RGG" has no blue.
        /// </summary>
        [Theory]
        [InlineData(GameState.World1, RobotID.Blue1, "RGB", GemType.Super1Gem, 0, 90, "RGB")]
        [InlineData(GameState.World1, RobotID.Red1, "RRGGB", GemType.Super2Gem, 0, 90, "RGB")]
        [InlineData(GameState.World1, RobotID.Blue1, "RRGGBB", GemType.Super3Gem, 0, 180, "RRGGBB")]
        [InlineData(GameState.World1, RobotID.Red1, "RRRGGGBBB", GemType.Super4Gem, 0, 180, "RRGGBB")]
        [InlineData(GameState.World1, RobotID.Blue1, "RGG", (GemType)(-1), 0, 0, "")]
        [InlineData(GameState.World2, RobotID.Blue1, "BGR", GemType.Super1Gem, 90, 0, "")]
        [InlineData(GameState.World2, RobotID.Red1, "RGB", GemType.Super2Gem, 90, 0, "")]
        [InlineData(GameState.World2, RobotID.Blue1, "RGBRGB", GemType.Super3Gem, 180, 0, "RRGGBB")]
        [InlineData(GameState.World2, RobotID.Red1, "RGBRGB", GemType.Super4Gem, 180, 0, "RRGGBB")]
        [InlineData(GameState.World2, RobotID.Red1, "RRBB", (GemType)(-1), 0, 0, "")]
        public void SuperGemPaysForTheRedGreenBlueSetsOnBoard(GameState state, RobotID robID, string gems,
            GemType type, int score, int reward, string seq)
        {
            // The world is set before GetSuperGem runs, because the rows show the same gems paying
            // into different fields in World1 and World2.
            GameInfo.game_state = state;
            string gemSeq;
            LoadGem super = RobotWith(gems).GetSuperGem(robID, out gemSeq);
            Assert.Equal(type, super.type);
            Assert.Equal(score, super.score);
            Assert.Equal(reward, super.reward);
            Assert.Equal(seq, gemSeq);
        }

        [Fact]
        public void LoadedGemsAddUpAndAnIndexOutOfRangeIsNoGem()
        {
            // Two gems worth 10 and 20 sum to 30. Index 2 is one past the last gem and -1 is below
            // the first, and both are expected to give type -1 rather than throw.
            GameRobot robot = new GameRobot();
            robot.LoadOneGem(10, GemType.RedGem);
            robot.LoadOneGem(20, GemType.BlueGem);
            Assert.Equal(30, robot.GetTotalGemScore());
            Assert.Equal(GemType.BlueGem, robot.GetGemType(1));
            Assert.Equal(-1, (int)robot.GetGemType(2));
            Assert.Equal(-1, (int)robot.GetGemType(-1));
        }

        [Fact]
        public void GamePadsAreFoundAndPolled()
        {
            // The device list is static, so it is emptied first. The "Bluetooth HID Joystick"
            // entry is attached alongside "Pad" to check that only one controller is taken from
            // the two devices.
            DirectInput.DetachAll();
            Device pad = new Device("Pad");
            DirectInput.Attach(new Device("Bluetooth HID Joystick"));
            DirectInput.Attach(pad);
            GameControllers controllers = new GameControllers();
            try
            {
                // Searching twice must not add the pad again: Single() fails on zero entries or on
                // two, and the one entry kept has ID 0.
                controllers.SearchGameSticks();
                controllers.SearchGameSticks();
                ButtonInfo info = controllers.gsic.Single().gss;
                Assert.Equal(0, info.ID);

                // Pressing button 3 and moving X to 500 should set the button flag, the
                // axis-changed flag and the overall changed flag on the next Update, with x copied
                // through.
                pad.State.Buttons[3] = true;
                pad.State.X = 500;
                controllers.Update();
                Assert.True(info.bButtons[3] && info.bAxsChanged && info.bChanged);
                Assert.Equal(500, info.x);

                pad.State.Buttons[3] = false;
                controllers.Update();
                Assert.False(info.bChanged);

                // A pad with more buttons than the slots is read up to them, and later pads too.
                DirectInput.DetachAll();
                // The 13-button pad is listed first, so the plain pad is expected at gsic[1], with
                // its Y of 300 read through.
                DirectInput.Attach(new Device("Big pad") { State = new JoystickState { Buttons = new bool[13] } });
                DirectInput.Attach(pad);
                controllers.SearchGameSticks();
                pad.State.Y = 300;
                controllers.Update();
                Assert.Equal(300, controllers.gsic[1].gss.y);
            }
            finally
            {
                // Disposing the controllers and detaching every device keeps later tests from
                // seeing these pads, even when an assertion has failed.
                controllers.Dispose();
                DirectInput.DetachAll();
            }
        }

        [Fact]
        public void AgentWandersOnItsFieldAndKeepsClearOfTheRobot()
        {
            // The field is 2.4 m by 1.8 m and centred at z = 10, so x must stay within ±1.2 and z
            // within 10 ± 0.9. The robot sits 0.5 m to the +x side of the centre.
            FieldDesigner field = new FieldDesigner();
            field.Position = new Microsoft.Robotics.PhysicalModel.Vector3(0, 0, 10);
            field.field_info.Dimension = new Vector2(2.4f, 1.8f);
            VisualEntity robot = new VisualEntity();
            robot.Position = new Vector3(0.5f, 0, 10);

            // The start pose is captured before the agent is moved, because ResetPose at the end
            // should return it to this pose and not to the centre it is placed at below.
            IAgent agent = new IAgent("Agent.obj", field, new List<VisualEntity> { robot });
            Vector3 start = agent.Position;
            agent.SetMovingObjs(new List<VisualEntity> { robot, agent });
            // Heading (+x) straight at the robot from the field's centre.
            agent.Position = new Vector3(0, 0.01f, 10);
            agent.Rotation = new Vector3(0, 90, 0);

            float travelled = 0;
            for (int i = 0; i < 1000; i++)
            {
                Vector3 before = agent.Position;
                agent.Move();
                travelled += Vector3.Distance(before, agent.Position);
                // Each bound is half the field size less half the agent's radius, for example x
                // within 1.2 - Radius/2, so the agent's centre stays away from the border.
                Assert.True(Math.Abs(agent.Position.X) < 1.2f - IAgent.Radius / 2, "x " + agent.Position.X);
                Assert.True(Math.Abs(agent.Position.Z - 10) < 0.9f - IAgent.Radius / 2, "z " + agent.Position.Z);
                Assert.True(Vector3.Distance(agent.Position, robot.Position) >= IAgent.ClearDistance - IAgent.Step);
            }
            // Travelling more than 5 m over 1000 moves shows the agent keeps moving instead of
            // stalling at the border or at the robot.
            Assert.True(travelled > 5, "travelled " + travelled);

            agent.ResetPose();
            Assert.Equal(start, agent.Position);
        }

        [Fact]
        public void ScoreBoardShowsTeamsTimeAndTheirLatestLines()
        {
            GameInfo.BlueTeam.Name = "Hawks"; GameInfo.BlueTeam.Score = 145;
            GameInfo.RedTeam.Name = "Owls"; GameInfo.RedTeam.Score = 90;
            // Blue gets a start line and then LinesShown found lines, LinesShown + 1 in all, so
            // its oldest line is the one that must scroll off. Red gets a start line and a trap
            // line.
            List<RCJ_ControlForm.SBInfoItem> items = new List<RCJ_ControlForm.SBInfoItem>();
            items.Add(new RCJ_ControlForm.SBInfoItem(RobotID.Blue1, "Start  +100"));
            items.Add(new RCJ_ControlForm.SBInfoItem(RobotID.Red1, "Start  +100"));
            for (int i = 1; i <= ScoreBoardForm.LinesShown; i++)
                items.Add(new RCJ_ControlForm.SBInfoItem(RobotID.Blue1, "Found RedGem  +" + i));
            items.Add(new RCJ_ControlForm.SBInfoItem(RobotID.Red1, "In Trap  -10"));

            using (ScoreBoardForm board = new ScoreBoardForm())
            {
                board.Show();
                // Two updates with the same items: the later time should be shown, and StableCount
                // should reach 2.
                board.UpdateInfo("02:59\n", items);
                board.UpdateInfo("02:58\n", items);
                // Joining every control's text with "|" lets neighbouring controls be checked
                // together, such as a team name followed by its score.
                string text = string.Join("|", Dialogs.AllControls(board).Select(c => c.Text));

                Assert.Contains("02:58", text);
                Assert.Contains("Hawks|145", text);
                Assert.Contains("Owls|90", text);
                Assert.Contains("Found RedGem  +" + ScoreBoardForm.LinesShown, text);
                // Red's two lines are expected in one control, separated by Environment.NewLine.
                Assert.Contains("Start  +100" + Environment.NewLine + "In Trap  -10", text);
                // Blue's oldest line has scrolled off.
                Assert.Equal(1, text.Split(new[] { "Start  +100" }, StringSplitOptions.None).Length - 1);
                Assert.Equal(2, board.StableCount);

                // Hiding the board and showing it again is expected to reset StableCount to 0.
                board.Hide();
                board.Show();
                Assert.Equal(0, board.StableCount);
            }
        }

        /// <summary>
        /// Shows a PenaltyForm modally, runs act on it while it is open, and then returns the
        /// closed form so its flags can be read. The Dialogs handler is disposed once ShowDialog
        /// returns.
        /// </summary>
        static PenaltyForm Referee(Action<PenaltyForm> act)
        {
            PenaltyForm dlg = new PenaltyForm();
            using (new Dialogs().On<PenaltyForm>(act))
                dlg.ShowDialog();
            return dlg;
        }

        [Fact]
        public void PenaltyGoesToTheTickedTeamsOnlyOnOK()
        {
            PenaltyForm ok = Referee(f =>
            {
                Dialogs.AllControls(f).OfType<CheckBox>().First(c => c.Name == "chk_Red").Checked = true;
                Dialogs.Click(f, "OK");
            });
            Assert.True(ok.bRedA);
            Assert.False(ok.bBlueA);

            // Cancel must leave both flags false even though Blue was ticked.
            PenaltyForm cancelled = Referee(f =>
            {
                Dialogs.AllControls(f).OfType<CheckBox>().First(c => c.Name == "chk_Blue").Checked = true;
                Dialogs.Click(f, "Cancel");
            });
            Assert.False(cancelled.bBlueA || cancelled.bRedA);
        }
    }
}

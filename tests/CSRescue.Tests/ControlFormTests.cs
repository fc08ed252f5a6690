/*
 * Drives the rescue control form through its private handlers, which FormHarness finds by name,
 * and checks the game state, the fields, the robot positions, which controls are enabled or
 * visible, and the wheel speeds after each step. Each test but the last opens a form with Open on
 * a fresh data tree and closes it in a finally block, so the static GameInfo values and the saved
 * logs of one test do not carry into the next. The game-pad test also detaches its device at the
 * end, because DirectInput keeps attached devices in a static list. The last test builds a form
 * without showing it and calls only its ShellRun method.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CS.Base.Doc;
using CS.Rescue.Lib;
using CS.Rescue.Map;
using Microsoft.Robotics.Input;
using Microsoft.Xna.Framework;
using Xunit;
using static CS.Rescue.Tests.FormHarness;

namespace CS.Rescue.Tests
{
    /// <summary>The control form's jobs, through its own handlers, on the sample map.</summary>
    public class ControlFormTests
    {
        /// <summary>
        /// Returns the robot's private speedLeft and speedRight fields as {left, right}, which is
        /// the pair that the drive test compares. The fields are looked up on DIY_WheelRobot_Entity
        /// itself, because private fields of a base class are not found through a derived type. A
        /// missing field makes GetField return null, so the test then fails with a
        /// NullReferenceException, and a field that is not an int fails the cast.
        /// </summary>
        internal static int[] Speeds(DIY_WheelRobot_Entity robot)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            return new[] { "speedLeft", "speedRight" }
                .Select(n => (int)typeof(DIY_WheelRobot_Entity).GetField(n, flags).GetValue(robot)).ToArray();
        }

        /// <summary>
        /// Get reads the form's field with this name, so this checks the field and not a control
        /// that is found by its Name text.
        /// </summary>
        static bool Enabled(RCJ_ControlForm form, string control) { return Get<Control>(form, control).Enabled; }

        [Fact]
        public void LoadOpensReadyWithBothRobotsOnFieldOne()
        {
            RCJ_ControlForm form = Open();
            try
            {
                AllEntities all = Entities(form);
                Assert.Equal(GameState.Ready, GameInfo.game_state);
                Assert.Same(all.Field1, all.CurField);
                Assert.Same(all.Virtual_Blue, all.SelectedRobot);
                // A point at (100, 100) must lie outside field one, and each robot must start
                // inside it. X and Z are the ground plane here, because Y is the height in the
                // simulation.
                Assert.True(all.Field1.IsOutField_NoFrame(100, 100));
                Assert.False(all.Field1.IsOutField_NoFrame(all.Virtual_Blue.Position.X, all.Virtual_Blue.Position.Z));
                Assert.False(all.Field1.IsOutField_NoFrame(all.Virtual_Red.Position.X, all.Virtual_Red.Position.Z));
                // Blue starts on the negative X side of the field and Red starts on the positive X
                // side.
                Assert.True(all.Virtual_Blue.Position.X < 0 && all.Virtual_Red.Position.X > 0);
                Assert.True(Enabled(form, "pB_GamePlay") && Enabled(form, "lb_Blue_Load") && Enabled(form, "lb_WorldB"));
                Assert.False(Enabled(form, "pB_GamePause") || Enabled(form, "pB_GameStop") || Enabled(form, "lb_GamePenalty"));
                // The form starts with 14 entries in sensorCC and an image already set on the
                // field map.
                Assert.Equal(14, Get<System.Collections.IList>(form, "sensorCC").Count);
                Assert.NotNull(Get<PictureBox>(form, "PB_FieldMap").BackgroundImage);
            }
            finally { Close(form); }
        }

        [Fact]
        public void PlayRunsTheGameAndPauseStopAndResetEndIt()
        {
            RCJ_ControlForm form = Open();
            try
            {
                AllEntities all = Entities(form);
                // Both robots need a loaded AI before Play, or Blue would not move away from its
                // start position.
                Assert.True(all.Virtual_Blue.LoadAI(RobotTests.SampleAI));
                Assert.True(all.Virtual_Red.LoadAI(RobotTests.SampleAI));
                Vector3 start = all.Virtual_Blue.Position;

                Click(form, "pB_GamePlay_Click");
                Assert.Equal(GameState.World1, GameInfo.game_state);
                Assert.False(Enabled(form, "pB_GamePlay"));
                // Pumping messages for 1.5 s lets the form's timers run, so the game clock passes
                // one second and Blue has moved by the next check.
                Dialogs.Pump(1500);
                Assert.True(GameInfo.elapse_time.TotalSeconds >= 1);
                Assert.NotEqual(start, all.Virtual_Blue.Position);
                // Entry 3 of sensorCC must hold a Value above zero once the game is running.
                object colour = Get<System.Collections.IList>(form, "sensorCC")[3];
                Assert.True(Get<int>(colour, "Value") > 0);
                // The status record must hold a line for Red1 that starts with "Start", and the
                // score board must show 100 somewhere in its text.
                Assert.Contains(Get<System.Collections.Generic.List<RCJ_ControlForm.SBInfoItem>>(form, "SBInfoRec"),
                    i => i.robID == RobotID.Red1 && i.ShowInfo.StartsWith("Start"));
                Assert.Contains("100", string.Join(" ", Dialogs.AllControls(Get<ScoreBoardForm>(form, "scoreForm")).Select(c => c.Text)));

                Click(form, "pB_GamePause_Click");
                Assert.Equal(GameState.Pause, GameInfo.game_state);
                // While the game is paused, the clock must not advance during 300 ms of pumping.
                TimeSpan paused = GameInfo.elapse_time;
                Dialogs.Pump(300);
                Assert.Equal(paused, GameInfo.elapse_time);
                Click(form, "pB_GamePlay_Click");
                Assert.Equal(GameState.World1, GameInfo.game_state);

                // The log folder is read before Stop, because Stop writes the competition record
                // there.
                string log = CSF.Get(CSFolder.LOG);
                // Dialogs answers the stop confirmation with Yes, so the game really stops and
                // returns to Ready.
                using (var dialogs = new Dialogs().Answer("Yes"))
                    Click(form, "pB_GameStop_Click");
                Assert.Equal(GameState.Ready, GameInfo.game_state);
                // Single requires exactly one Competition-*.xml file in the log folder. This only
                // holds because Open starts each test on a fresh data tree.
                string saved = File.ReadAllText(Directory.GetFiles(log, "Competition-*.xml").Single());
                Assert.Contains("Blue Game Start:Blue Score = 100", saved);

                // Play starts a new game so that Reset has something to end; Reset, answered Yes,
                // returns the game to Ready with Play enabled again.
                Click(form, "pB_GamePlay_Click");
                using (var dialogs = new Dialogs().Answer("Yes"))
                    Click(form, "pB_GameReset_Click");
                Assert.Equal(GameState.Ready, GameInfo.game_state);
                Assert.True(Enabled(form, "pB_GamePlay"));
            }
            finally { Close(form); }
        }

        [Fact]
        public void WorldsAndGameTypesMoveTheRobotsBetweenFields()
        {
            RCJ_ControlForm form = Open();
            try
            {
                AllEntities all = Entities(form);
                // World B moves play to field two: Blue's Z becomes greater than 9, and the view
                // updater switches to field 2.
                Click(form, "lb_WorldB_Click");
                Assert.Equal(GameWorld.World2, GameInfo.World);
                Assert.Same(all.Field2, all.CurField);
                Assert.True(all.Virtual_Blue.Position.Z > 9);
                Assert.Equal(2, all.ViewUpdater.FieldID);

                // Going back to World A restores field one, and Blue's Z falls back below 1.
                Click(form, "lb_WorldA_Click");
                Assert.Same(all.Field1, all.CurField);
                Assert.True(all.Virtual_Blue.Position.Z < 1);

                // A CoSpace game forces World2 and disables the World A choice; choosing Virtual
                // clears the CoSpace flag again.
                Click(form, "lb_GameCoSpace_Click");
                Assert.True(GameInfo.bCoSpaceGame);
                Assert.Equal(GameWorld.World2, GameInfo.World);
                Assert.False(Enabled(form, "lb_WorldA"));
                Click(form, "lb_GameVirtual_Click");
                Assert.False(GameInfo.bCoSpaceGame);
            }
            finally { Close(form); }
        }

        [Fact]
        public void PanelsSwitchAndFold()
        {
            RCJ_ControlForm form = Open();
            try
            {
                // The competition panel shows Reset and Penalty and hides the joystick and the
                // CoSpace choice; the control panel shows the joystick and hides Reset.
                Click(form, "lb_CompetitionPanel_Click");
                Assert.True(Get<Control>(form, "pB_GameReset").Visible && Get<Control>(form, "lb_GamePenalty").Visible);
                Assert.False(Get<Control>(form, "picJoystickA").Visible || Get<Control>(form, "lb_GameCoSpace").Visible);
                Click(form, "lb_ControlPanel_Click");
                Assert.True(Get<Control>(form, "picJoystickA").Visible);
                Assert.False(Get<Control>(form, "pB_GameReset").Visible);

                int height = form.Height;
                // Folding the map and sensors panels shrinks each to 18 pixels and makes the form
                // shorter. A second click on each unfolds it, and the form must return to its
                // exact starting height.
                Click(form, "pB_MapCtl_Click");
                Assert.Equal(18, Get<Panel>(form, "panel_Map").Height);
                Click(form, "pB_SensorsCtl_Click");
                Assert.Equal(18, Get<Panel>(form, "panel_Sensors").Height);
                Assert.True(form.Height < height);
                Click(form, "pB_MapCtl_Click");
                Click(form, "pB_SensorsCtl_Click");
                Assert.Equal(height, form.Height);
            }
            finally { Close(form); }
        }

        [Fact]
        public void ArrowKeysJoystickAndGamePadDriveTheSelectedRobot()
        {
            // The pad is attached before Open, so it is already in DirectInput's list when the
            // form loads.
            var pad = new Device("Test Gamepad");
            DirectInput.Attach(pad);
            RCJ_ControlForm form = Open();
            try
            {
                DIY_WheelWithArm_RobotEntity blue = Entities(form).Virtual_Blue;
                // Up gives 3 on both wheels. Left while Up is still held gives -1 and 1, and
                // releasing Left stops both wheels even though Up was never released.
                Call(form, "RCJ_ControlForm_KeyDown", form, new KeyEventArgs(Keys.Up));
                Assert.Equal(new[] { 3, 3 }, Speeds(blue));
                Call(form, "RCJ_ControlForm_KeyDown", form, new KeyEventArgs(Keys.Left));
                Assert.Equal(new[] { -1, 1 }, Speeds(blue));
                Call(form, "RCJ_ControlForm_KeyUp", form, new KeyEventArgs(Keys.Left));
                Assert.Equal(new[] { 0, 0 }, Speeds(blue));

                PictureBox stick = Get<PictureBox>(form, "picJoystickA");
                // A move to the top centre of the joystick picture (x = width / 2, y = 0) gives 5
                // on both wheels, and leaving the picture stops them.
                Call(form, "picJoystickA_MouseMove", stick, new MouseEventArgs(MouseButtons.Left, 0, stick.Width / 2, 0, 0));
                Assert.Equal(new[] { 5, 5 }, Speeds(blue));
                Call(form, "picJoystickA_MouseLeave", stick, EventArgs.Empty);
                Assert.Equal(new[] { 0, 0 }, Speeds(blue));

                // GetState copies the pad's state on each read, so these button changes show up at
                // the form's next poll. The pumps give that poll time to run: button 1 alone gives
                // 5 and -5, and buttons 0 and 1 together give 5 and 0.
                pad.State.Buttons[1] = true;
                Dialogs.Pump(200);
                Assert.Equal(new[] { 5, -5 }, Speeds(blue));
                pad.State.Buttons[0] = true;
                Dialogs.Pump(200);
                Assert.Equal(new[] { 5, 0 }, Speeds(blue));
                pad.State.Buttons[0] = pad.State.Buttons[1] = false;
                Dialogs.Pump(300);
                Assert.Equal(new[] { 0, 0 }, Speeds(blue));
            }
            finally { Close(form); DirectInput.DetachAll(); }
        }

        [Fact]
        public void ExternalProgramsOutputComesBackWhole()
        {
            using (RCJ_ControlForm form = new RCJ_ControlForm("key"))
            {
                // More standard output than a pipe holds, then error output.
                var run = System.Threading.Tasks.Task.Run(() => (string)Call(form, "ShellRun",
                    "sh", "-c \"head -c 200000 /dev/zero; echo done >&2\"", Path.GetTempPath()));
                Assert.True(run.Wait(20000));
                // The result holds the error output "done\n" (5 characters) and then the 200000
                // zero bytes of standard output: 5 + 200000 = 200005, so no output may be lost or
                // cut short.
                Assert.StartsWith("done\n", run.Result);
                Assert.Equal(200005, run.Result.Length);
            }
        }
    }
}

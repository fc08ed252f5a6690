/*
 * Drives the rescue game through the control form and checks what each job leaves behind: scores,
 * info lines, gem and robot poses, saved files and the commands that reach real robots. Each test
 * opens a form with Open, optionally changing its configuration first, and closes it in a finally
 * block, so no form stays open after a failing test. Private members are read with Get and
 * handlers are run with Call or Click, in the order the form's buttons would run them. Modal
 * dialogs are answered by the Dialogs scopes set up just before the call that shows them, and
 * Dialogs.Pump lets the form's timers run between steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using CS.Base.Doc;
using CS.Base.ZigbeeCOM;
using CS.Rescue.Lib;
using CS.Rescue.Map;
using CSC_RED_SetupForm;
using Microsoft.Xna.Framework;
using RED_StateMachine;
using Xunit;
using Robot = CS.Rescue.Lib.DIY_WheelWithArm_RobotEntity;
using static CS.Rescue.Tests.FormHarness;

namespace CS.Rescue.Tests
{
    /// <summary>The game's jobs as the control form runs them: settings, maps, robots, pieces, real robots.</summary>
    public class GameJobTests
    {
        /// <summary>
        /// Reads the form's private SBInfoRec list, which holds the info lines shown per robot; the
        /// tests check these lines instead of the screen.
        /// </summary>
        static List<RCJ_ControlForm.SBInfoItem> Lines(RCJ_ControlForm form)
        {
            return Get<List<RCJ_ControlForm.SBInfoItem>>(form, "SBInfoRec");
        }

        /// <summary>
        /// True when any info line of robot id begins with start, so a check can leave out the
        /// changing tail of a line.
        /// </summary>
        static bool HasLine(RCJ_ControlForm form, RobotID id, string start)
        {
            return Lines(form).Any(i => i.robID == id && i.ShowInfo.StartsWith(start));
        }

        [Fact]
        public void HelpOpensInTheDesktopsViewerOrAsksForOne()
        {
            RCJ_ControlForm form = Open();
            // PATH is changed twice below, so the value saved here is put back in the finally
            // block even when an assertion fails.
            string path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                // No desktop program is found for the help file's type.
                Environment.SetEnvironmentVariable("PATH", "/nonexistent");
                using (var dialogs = new Dialogs().Answer("OK"))
                {
                    Call(form, "RCJ_ControlForm_KeyDown", form, new KeyEventArgs(Keys.F1));
                    Environment.SetEnvironmentVariable("PATH", path);
                    // Exactly one message must appear, and it must name the PDF so the user knows
                    // which viewer to install.
                    Assert.Contains(".pdf", dialogs.Messages.Single());
                }

                // A stand-in desktop: a viewer is set for the type, and xdg-open notes what it opens.
                string desktop = Path.Combine(Path.GetTempPath(), "csr-desktop-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(desktop);
                // xdg-mime prints a desktop entry, so a viewer counts as set for the file type.
                File.WriteAllText(Path.Combine(desktop, "xdg-mime"), "#!/bin/sh\necho viewer.desktop\n");
                // xdg-open writes its first argument to a log file named after the script, which
                // is how the test learns which file F1 asked to open.
                File.WriteAllText(Path.Combine(desktop, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"$0.log\"\n");
                System.Diagnostics.Process.Start("chmod", "+x \"" + desktop + "/xdg-mime\" \"" + desktop + "/xdg-open\"").WaitForExit();
                // The script folder goes first on PATH so these two scripts are found before any
                // installed ones.
                Environment.SetEnvironmentVariable("PATH", desktop + ":" + path);
                using (new Dialogs().Answer("OK"))
                    Call(form, "RCJ_ControlForm_KeyDown", form, new KeyEventArgs(Keys.F1));
                string log = Path.Combine(desktop, "xdg-open.log");
                // The viewer is started without waiting, so the test pumps up to 50 times 100 ms,
                // 5 seconds in all, until the log appears.
                for (int i = 0; i < 50 && !File.Exists(log); i++) Dialogs.Pump(100);
                // The opened path must be the full path of the rescue help PDF in the media
                // folder.
                Assert.Equal(CSF.GetFullFile("rescue/CSR_RSC_Pri.pdf", CSFolder.Media), File.ReadAllText(log).Trim());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Close(form);
            }
        }

        [Fact]
        public void CtrlSOpensThePlatformSettings()
        {
            RCJ_ControlForm form = Open();
            try
            {
                // The key event carries only S; the Control key is reported as held through
                // Dialogs.HoldControl, and only around this key press.
                Dialogs.HoldControl(true);
                Call(form, "RCJ_ControlForm_KeyDown", form, new KeyEventArgs(Keys.S));
                Dialogs.HoldControl(false);
                // Single also checks that Ctrl+S opened exactly one settings form.
                PlatformSlectionForm settings = Application.OpenForms.OfType<PlatformSlectionForm>().Single();
                Assert.True(settings.Visible);
                settings.Close();
            }
            finally { Close(form); }
        }

        [Fact]
        public void AnnouncementsAreSpokenWhenTheTeamFolderAsksForVoice()
        {
            // The speech program found first on PATH writes what it says to the file named in
            // SPEECH_STANDIN_LOG, so the test can read the announcement back.
            string spoken = Path.Combine(TestData.Fresh(), "spoken.txt");
            Environment.SetEnvironmentVariable("SPEECH_STANDIN_LOG", spoken);
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(TestData.RepoRoot, "stubs", "Speech") + ":" + path);
            RCJ_ControlForm form = Open();
            try
            {
                // An empty voice.txt in the team folder is enough to turn announcements on; its
                // contents are not used here.
                File.WriteAllText(CSF.GetFullFile("voice.txt", CSFolder.Team), "");
                Click(form, "pB_GamePlay_Click");
                Dialogs.Pump(1000);
                // Starting play announces the team and its starting score of 100 points.
                Assert.Contains("team start game 100 points", File.ReadAllText(spoken));
            }
            finally
            {
                Close(form);
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void ProfessionalWithAWrongPasswordPlaysAsPlayer()
        {
            RCJ_ControlForm form;
            // The password dialog is answered with a wrong password before the form finishes
            // opening, since Open itself asks for it when the user is Professional.
            using (new Dialogs().On<PasswordForm>(f =>
            {
                Dialogs.AllControls(f).OfType<TextBox>().First().Text = "wrong";
                Dialogs.Click(f, "OK");
            }))
                form = Open(c => c.User = RSUserType.Professional);
            try
            {
                Assert.True(Get<bool>(form, "bLoaded"));
                // A failed password does not stop loading; the user is lowered to Player.
                Assert.Equal(RSUserType.Player, Get<Configuration>(form, "sys_config").User);
            }
            finally { Close(form); }
        }

        [Fact]
        public void ProfessionalChosenInTheSettingsDialogIsAskedThePassword()
        {
            RCJ_ControlForm form;
            bool asked = false;
            // With bRememberMe off, opening shows the settings dialog; choosing Professional there
            // must lead on to the password dialog.
            using (new Dialogs().On<PlatformSlectionForm>(f =>
            {
                Dialogs.AllControls(f).OfType<ComboBox>().First(c => c.Name == "cb_User").SelectedItem = RSUserType.Professional;
                Dialogs.Click(f, "OK");
            }).On<PasswordForm>(f =>
            {
                asked = true;
                // OK with an empty password box must still fall back to Player.
                Dialogs.Click(f, "OK");
            }))
                form = Open(c => c.bRememberMe = false);
            try
            {
                Assert.True(asked);
                Assert.Equal(RSUserType.Player, Get<Configuration>(form, "sys_config").User);
            }
            finally { Close(form); }
        }

        [Fact]
        public void CtrlF10SavesTheMovedSceneObjectIntoTheMapArchive()
        {
            // Developer is the user level these steps need, and the Bath map is the one whose
            // scene object is moved.
            RCJ_ControlForm form = Open(c => { c.User = RSUserType.Developer; c.MapVersion = MapVersion.Bath; });
            try
            {
                RE_TriAngleMeshEntity box = Entities(form).EnObjs[0];
                // Only X changes, to -0.6 m, the mirror of the object's place on the sample map,
                // so the old and new obstacle areas do not overlap.
                box.Position = new Vector3(-0.6f, box.Position.Y, box.Position.Z);
                Dialogs.HoldControl(true);
                using (new Dialogs().Answer("Yes"))
                    Call(form, "RCJ_ControlForm_KeyDown", form, new KeyEventArgs(Keys.F10));
                Dialogs.HoldControl(false);

                using (ZipArchive zip = ZipFile.OpenRead(Get<string>(form, "Map_ArchiveFile")))
                using (var reader = new StreamReader(zip.Entries.First(e => e.FullName.EndsWith("Field.fd")).Open()))
                    Assert.Contains("<CX>-0.6</CX>", reader.ReadToEnd());
                // A separate FieldDesigner at Z 200 reads the rewritten bitmap; standing far from
                // the game's fields keeps FindField from taking it for one of them.
                FieldDesigner moved = new FieldDesigner { ID = 8, Position = new Microsoft.Robotics.PhysicalModel.Vector3(0, 0, 200) };
                string bmp = Get<string>(form, "Map_ObstacleBMP_A");
                moved.InitFieldMapInfo("", "", "", "", bmp);
                // The obstacle now marks the moved place and no longer the old one at X 0.6.
                Assert.True(moved.IsObstacle(-0.6f, -0.4f));
                Assert.False(moved.IsObstacle(0.6f, -0.4f));
            }
            finally { Close(form); }
        }

        [Fact]
        public void FoundGemDepositedSetAndLeavingTheFieldFollowTheRules()
        {
            RCJ_ControlForm form = Open();
            try
            {
                AllEntities all = Entities(form);
                DIY_WheelWithArm_RobotEntity blue = all.Virtual_Blue;
                // Play starts World1 with each team at 100 points.
                Click(form, "pB_GamePlay_Click");

                var gems = Get<List<RCJ_ControlForm.AIGemInfo>>(form, "All_AIGems");
                RCJ_ControlForm.AIGemInfo red = gems.First(g => g.type == GemType.RedGem && g.FID == RCJ_ControlForm.FieldID.Real);
                // The red gem is put on the robot's unload pose and the robot is told it found an
                // object, as its AI would after driving there.
                red.gem.SetPose(blue.RulePos_Unload.Left_CS_Pos);
                blue.RobSearchState = DIY_WheelWithArm_RobotEntity.SearchState.FoundObj;
                Dialogs.Pump(150);
                // 100 + 10 for the red gem gives 110; the picked gem is moved far off the field,
                // past X 1000.
                Assert.Equal(110, GameInfo.BlueTeam.Score);
                Assert.True(red.gem.Position.X > 1000);
                Assert.True(HasLine(form, RobotID.Blue1, "Found RedGem  +10"));

                // With a red, green and blue set on board, a deposit in World1 pays the set's reward.
                GameInfo.BlueTeam.RobA.LoadOneGem(15, GemType.GreenGem);
                GameInfo.BlueTeam.RobA.LoadOneGem(20, GemType.BlueGem);
                // Last replace time is set one minute back before each deposit in these tests.
                GameInfo.BlueTeam.RobA.LastReplace_Time = DateTime.Now.AddMinutes(-1);
                // (0.08, 0.05) is inside the collection box, whose sides are at ±0.15 m, so ending
                // the unload here starts a deposit.
                blue.SetPose(new Vector3(0.08f, 0.022f, 0.05f), new Vector3());
                blue.RobSearchState = DIY_WheelWithArm_RobotEntity.SearchState.UnloadingEnd;
                Dialogs.Pump(150);
                Assert.True(GameInfo.BlueTeam.RobA.bUnloadingGem);
                // Leaving the box at X -0.5 completes the deposit and pays it.
                blue.SetPose(new Vector3(-0.5f, 0.022f, 0), new Vector3());
                Dialogs.Pump(150);
                // The load is worth 10 + 15 + 20 = 45, and as a full red, green and blue set it
                // earns 90 more: 110 + 45 + 90 = 245, after which the robot holds no gems.
                Assert.Equal(110 + 45 + 90, GameInfo.BlueTeam.Score);
                Assert.True(HasLine(form, RobotID.Blue1, "RGB Deposited  +90"));
                Assert.Equal(0, GameInfo.BlueTeam.RobA.GetTotalGemNum());

                // A trap takes away the score of what is on board.
                GameInfo.BlueTeam.RobA.LoadOneGem(10, GemType.RedGem);
                // (0.6, 0.4) lies in the trap; the 10-point red gem just loaded is lost along with
                // its score, so 245 - 10 = 235.
                blue.SetPose(new Vector3(0.6f, 0.022f, 0.4f), new Vector3());
                Dialogs.Pump(150);
                Assert.Equal(110 + 45 + 90 - 10, GameInfo.BlueTeam.Score);
                Assert.True(HasLine(form, RobotID.Blue1, "In Trap  -10"));

                // X -1.5 is past the field edge at 1.2 m; leaving the field gives a penalty and
                // puts the robot back inside the field.
                blue.SetPose(new Vector3(-1.5f, 0.022f, 0), new Vector3());
                Dialogs.Pump(150);
                Assert.True(GameInfo.BlueTeam.RobA.PenaltyTime > 0);
                Assert.True(HasLine(form, RobotID.Blue1, "Penalty"));
                Assert.False(all.Field1.IsOutField_NoFrame(blue.Position.X, blue.Position.Z));

                using (new Dialogs().Answer("Yes"))
                    Click(form, "pB_GameReset_Click");
                // Reset with Yes puts the collected red gem back on its original place.
                Assert.Equal(red.OriginPos, red.gem.Position);
            }
            finally { Close(form); }
        }

        [Fact]
        public void SampleAIDepositsInTheBoxAndLeavesItToBePaid()
        {
            RCJ_ControlForm form = Open();
            try
            {
                DIY_WheelWithArm_RobotEntity blue = Entities(form).Virtual_Blue;
                // The sample AI must load; it then does the deposit by itself, without the state
                // being set by hand.
                Assert.True(blue.LoadAI(RobotTests.SampleAI));
                Click(form, "pB_GamePlay_Click");
                GameInfo.BlueTeam.RobA.LoadOneGem(10, GemType.RedGem);
                GameInfo.BlueTeam.RobA.LastReplace_Time = DateTime.Now.AddMinutes(-1);
                blue.SetPose(new Vector3(0.08f, 0.022f, 0.05f), new Vector3());
                // The AI needs time to unload, so the test pumps up to 100 times 100 ms until the
                // deposit line shows.
                for (int i = 0; i < 100 && !HasLine(form, RobotID.Blue1, "Deposited successfully"); i++) Dialogs.Pump(100);
                // A single red gem pays 10, and the robot is left empty.
                Assert.True(HasLine(form, RobotID.Blue1, "Deposited successfully  +10"));
                Assert.Equal(0, GameInfo.BlueTeam.RobA.GetTotalGemNum());
            }
            finally { Close(form); }
        }

        [Fact]
        public void SetDepositedInWorldTwoPlacesASuperGemThatTheTimerForgets()
        {
            // bRegenrateGem lets the gems that were picked up come back on the timer, which the
            // second half of the test relies on.
            RCJ_ControlForm form = Open(c => c.bRegenrateGem = true);
            try
            {
                DIY_WheelWithArm_RobotEntity blue = Entities(form).Virtual_Blue;
                // World B is chosen before play, so the game runs in World2, whose field stands 10
                // m further along Z.
                Click(form, "lb_WorldB_Click");
                Click(form, "pB_GamePlay_Click");
                var gems = Get<List<RCJ_ControlForm.AIGemInfo>>(form, "All_AIGems");
                int count = gems.Count;
                foreach (GemType type in new[] { GemType.RedGem, GemType.GreenGem, GemType.BlueGem })
                    GameInfo.BlueTeam.RobA.LoadOneGem(10, type);
                GameInfo.BlueTeam.RobA.LastReplace_Time = DateTime.Now.AddMinutes(-1);
                // Z 10 is the centre of Field2's collection box; the move to X -0.5 then leaves
                // the box and completes the deposit.
                blue.SetPose(new Vector3(0, 0.022f, 10), new Vector3());
                blue.RobSearchState = DIY_WheelWithArm_RobotEntity.SearchState.UnloadingEnd;
                Dialogs.Pump(150);
                blue.SetPose(new Vector3(-0.5f, 0.022f, 10), new Vector3());
                Dialogs.Pump(150);

                // In World2 the score rises only by the gems' 3 × 10: 100 + 30 = 130; the set's 90
                // goes into a new super gem instead.
                Assert.Equal(130, GameInfo.BlueTeam.Score);
                Assert.True(HasLine(form, RobotID.Blue1, "Platinum created") || HasLine(form, RobotID.Blue1, "Super1Gem created"));
                RCJ_ControlForm.AIGemInfo super = gems.Last();
                // The super gem is added at the end of the gem list, worth 90 and placed inside
                // Field2 (field coordinates, hence Z - 10).
                Assert.Equal(count + 1, gems.Count);
                Assert.Equal(90, super.score);
                Assert.False(Entities(form).Field2.IsOutField_NoFrame(super.gem.Position.X, super.gem.Position.Z - 10));
                int[] data;
                // The robot's twelfth data value is 1 while a super gem is on the field.
                Assert.True(blue.GetData(out data) && data[11] == 1);

                // Collected gems come back on the position-history timer, which also forgets the
                // super gem's place after a while; a gem on the field away from its spot, as random
                // placing puts it, stays.
                RCJ_ControlForm.AIGemInfo first = gems[0], second = gems[1];
                // Adding 1600 on X and Z puts the first gem off the field, where collected gems
                // sit.
                first.gem.SetPose(first.OriginPos + new Vector3(1600, 0, 1600));
                second.gem.SetPose(second.OriginPos - new Vector3(1.2f, 0, 0));
                // Thirty ticks of the position-history timer are enough for the collected gem to
                // come back and for the super gem's place to be forgotten.
                for (int i = 0; i < 30; i++) Click(form, "PosHis_Tick");
                Assert.Equal(first.OriginPos, first.gem.Position);
                // The second gem is still on the field, only 1.2 m away from its origin, so the
                // timer leaves it where it is.
                Assert.Equal(second.OriginPos - new Vector3(1.2f, 0, 0), second.gem.Position);
                Assert.True(blue.GetData(out data) && data[11] == 0);

                // Stop takes a super gem off the field and its notice from the robot.
                Call(form, "PlaceSuperGem", GemType.Super1Gem);
                using (new Dialogs().Answer("Yes"))
                    Click(form, "pB_GameStop_Click");
                // After Stop the robot's twelfth data value is 0 again.
                Assert.True(blue.GetData(out data) && data[11] == 0);
            }
            finally { Close(form); }
        }

        [Fact]
        public void PenaltyDialogFreezesTheChosenRobot()
        {
            RCJ_ControlForm form = Open();
            try
            {
                Click(form, "pB_GamePlay_Click");
                using (new Dialogs().On<PenaltyForm>(f =>
                {
                    // Only the box whose text mentions Blue is ticked, so only the blue robot
                    // should get penalty time.
                    Dialogs.AllControls(f).OfType<CheckBox>().First(c => c.Text.Contains("Blue")).Checked = true;
                    Dialogs.Click(f, "OK");
                }))
                    Click(form, "lb_GamePenalty_Click");
                Assert.True(GameInfo.BlueTeam.RobA.PenaltyTime > 0);
                Assert.True(GameInfo.RedTeam.RobA.PenaltyTime <= 0);

                // A frozen robot ignores drive commands: after 200 ms with speed 5, 5 requested,
                // both wheel speeds still read 0.
                Entities(form).Virtual_Blue.SetSpeed(5, 5);
                Dialogs.Pump(200);
                Assert.Equal(new[] { 0, 0 }, ControlFormTests.Speeds(Entities(form).Virtual_Blue));
            }
            finally { Close(form); }
        }

        [Fact]
        public void AgentsMoveOnFieldTwoAndGoBackOnReady()
        {
            RCJ_ControlForm form = Open();
            try
            {
                List<IAgent> agents = Entities(form).IAgents;
                // The map has two agents; their start poses are kept to compare with after Stop.
                Assert.Equal(2, agents.Count);
                Vector3[] starts = agents.Select(a => a.Position).ToArray();
                Click(form, "lb_WorldB_Click");
                Click(form, "pB_GamePlay_Click");
                Assert.Equal(GameState.World2, GameInfo.game_state);
                // After 600 ms of World2 every agent has moved and is still on Field2, checked in
                // field coordinates (Z - 10).
                Dialogs.Pump(600);
                Assert.True(agents.All(a => a.Position != starts[agents.IndexOf(a)]));
                Assert.True(agents.All(a => !Entities(form).Field2.IsOutField_NoFrame(a.Position.X, a.Position.Z - 10)));

                using (new Dialogs().Answer("Yes"))
                    Click(form, "pB_GameStop_Click");
                // Stop puts each agent back on the exact pose it started from.
                Assert.Equal(starts, agents.Select(a => a.Position).ToArray());
            }
            finally { Close(form); }
        }

        [Fact]
        public void DebugWindowShowsTheAITextAndTheEditorSavesTheSource()
        {
            RCJ_ControlForm form = Open();
            try
            {
                Assert.True(Entities(form).Virtual_Blue.LoadAI(RobotTests.SampleAI));
                Click(form, "pB_GamePlay_Click");
                Click(form, "pB_AIDebug_Click");
                Dialogs.Pump(200);
                var debug = Get<RobotDebugInfo>(form, "RobotDebugForm");
                // The debug window's only text box must contain the first line of the AI's own
                // debug text.
                Assert.Contains(Entities(form).Virtual_Blue.GetDebugInfo().Split('\n')[0],
                    Dialogs.AllControls(debug).OfType<TextBox>().Single().Text);
                using (new Dialogs().Answer("Yes"))
                    Click(form, "pB_GameStop_Click");

                // The AI button opens the state machine editor; the handler checks the source,
                // appends a marker, saves and closes the editor, so the click returns.
                using (new Dialogs().On<RED_StateMachineForm>(f =>
                {
                    TextBox source = Dialogs.AllControls(f).OfType<TextBox>().Single();
                    Assert.Contains("CsBot_Step", source.Text);
                    source.Text += "\r\n/* edited */";
                    Dialogs.Click(f, "Save");
                    f.Close();
                }))
                    Click(form, "pB_AI_Click");
                // The saved source file in the template folder must end with the appended marker.
                string saved = File.ReadAllText(Path.Combine(RED_StateMachineForm.TemplateFolder, RED_StateMachineForm.SourceName));
                Assert.EndsWith("/* edited */", saved);
            }
            finally { Close(form); }
        }

        [Fact]
        public void ColourEditorAddsEditsExportsSavesAndDeletesRanges()
        {
            RCJ_ControlForm form = Open();
            try
            {
                DIY_WheelWithArm_RobotEntity blue = Entities(form).Virtual_Blue;
                // The map edit label opens the colour editor, which the form keeps in
                // ColorDef_Form.
                Click(form, "label_Map_Edit_Click");
                ColorDefinationForm editor = Get<ColorDefinationForm>(form, "ColorDef_Form");
                Dialogs.Click(editor, "Add");
                ListBox list = Get<ListBox>(editor, "list_Colors");
                // Add appends a range but does not select it, so the last entry is selected before
                // it is edited.
                list.SelectedIndex = list.Items.Count - 1;
                Get<TextBox>(editor, "textBox_Name").Text = "ball";
                Get<NumericUpDown>(editor, "nUD_Max1").Value = 200;
                // Edits go straight into the blue robot's colour list, without Save.
                Assert.Equal("ball", blue.colors.Last().Name);
                Assert.Equal(200, blue.colors.Last().Max1);

                string header = Path.Combine(CSF.Get(CSFolder.Team), "Color.h");
                using (new Dialogs().On<Form>(f =>
                {
                    // The export dialog's combo box starts with Color.h; its text is replaced with
                    // a full path in the team folder so the file can be read back.
                    Dialogs.AllControls(f).OfType<ComboBox>().First(c => c.Text == "Color.h").Text = header;
                    Dialogs.Click(f, "Save");
                }))
                    Dialogs.Click(editor, "C");
                // The exported header has a row for the new range, with 200 as its second value,
                // the Max1 just set.
                Assert.Contains("{0,200,0,0,0,0,0,0}", File.ReadAllText(header));
                // The area bounds stop at 255, the most the header's unsigned char holds.
                NumericUpDown areaMin = Get<NumericUpDown>(editor, "nUD_Min_A");
                areaMin.Value = 250;
                // 250 plus ten up-steps would pass 255; both area bounds end at 255, the maximum
                // stays no lower than the minimum.
                for (int i = 0; i < 10; i++) areaMin.UpButton();
                Assert.Equal(255, blue.colors.Last().AMin);
                Assert.Equal(255, blue.colors.Last().AMax);

                Dialogs.Click(editor, "Save");
                // Save writes the ranges to the robot file, so a robot freshly built from
                // CsBot.rdi has the new range.
                Robot next = new Robot(CSF.GetFullFile("User/Rescue/Robot/CsBot.rdi", CSFolder.CsRescueRoot), new Vector3(), new Vector3());
                Assert.Equal("ball", next.colors.Last().Name);

                list.SelectedIndex = list.Items.Count - 1;
                Dialogs.Click(editor, "Delete");
                Assert.DoesNotContain(blue.colors, c => c.Name == "ball");
                // With no range selected, the colour space still reaches the robot.
                Get<RadioButton>(editor, "radio_HSL").Checked = true;
                Assert.False(blue.bRGBColorSpace);
                editor.Close();
            }
            finally { Close(form); }
        }

        [Fact]
        public void RealBlueConnectsDrivesReadsAndFallsBackWhenUnplugged()
        {
            // The StandIn object gives a terminal whose path, Pty, is chosen as the blue robot's
            // port below.
            using (var standIn = new RealRobotTests.StandIn(""))
            {
                // The port list is refreshed before opening the form so the new terminal can be
                // offered.
                COMPortInfo.Update_COMPortsInfo();
                RCJ_ControlForm form = Open();
                try
                {
                    AllEntities all = Entities(form);
                    bool connected;
                    using (new Dialogs().On<AddRealRobotForm>(f =>
                    {
                        Dialogs.AllControls(f).OfType<ComboBox>().Single().SelectedItem = standIn.Pty;
                        Dialogs.Click(f, "OK");
                    }))
                        connected = RCJ_ControlForm.ConectRealRobot(ref all.Real_Blue);
                    Assert.True(connected && all.Real_Blue.bConnected);
                    // Selecting the real robot routes the keyboard and joystick to it.
                    Call(form, "SelectRobot", all.Real_Blue);

                    Call(form, "RCJ_ControlForm_KeyDown", form, new KeyEventArgs(Keys.Up));
                    // The Up key must send the text command "S 3 3" over the link.
                    Assert.True(standIn.Got("S 3 3"));
                    PictureBox stick = Get<PictureBox>(form, "picJoystickA");
                    // A mouse move at the top centre of the joystick picture must send "S 5 5".
                    Call(form, "picJoystickA_MouseMove", stick, new MouseEventArgs(MouseButtons.Left, 0, stick.Width / 2, 0, 0));
                    Assert.True(standIn.Got("S 5 5"));

                    // Loading the condition panel asks for sensor readings; after 300 ms the first
                    // sensor must show 40, the value the robot at the other end of the link
                    // reports.
                    Call(form, "LoadConditionPanel");
                    Dialogs.Pump(300);
                    object first = Get<System.Collections.IList>(form, "sensorCC")[0];
                    Assert.Equal(40, Get<int>(first, "Value"));

                    using (var dialogs = new Dialogs().Answer("OK"))
                    {
                        Click(form, "PB_RealBlue_DoubleClick");
                        // Double-clicking the real blue picture shows the robot's ID in a message.
                        Assert.Contains(all.Real_Blue.GetID(), dialogs.Messages.Single());
                    }

                    // Ending the process at the port's other end must make the form drop the robot
                    // within a second and select the virtual blue robot again.
                    standIn.Kill();
                    Dialogs.Pump(1000);
                    Assert.Same(all.Virtual_Blue, all.SelectedRobot);
                    Assert.False(all.Real_Blue.bConnected);
                }
                finally { Close(form); }
            }
        }

        [Fact]
        public void RealRobotsConnectedBeforeOrInTheSetupPlayTheRealGameIntoWorldTwo()
        {
            using (var blueStandIn = new RealRobotTests.StandIn("--teleport-after 0"))
            using (var redStandIn = new RealRobotTests.StandIn("--teleport-after 0 --teleport 2"))
            {
                // PortsSetting lists both terminals, joined with ':', so both can be offered as
                // ports.
                Environment.SetEnvironmentVariable(COMPortInfo.PortsSetting, blueStandIn.Pty + ":" + redStandIn.Pty);
                COMPortInfo.Update_COMPortsInfo();
                RCJ_ControlForm form = Open(c =>
                {
                    // Competition times of 1 keep the timed game short enough for this test.
                    c.bSetCompetitionDuration = true;
                    c.CompetitionDuration_CS = 1;
                    c.CompetitionDuration_CS_Diff = 1;
                });
                try
                {
                    AllEntities all = Entities(form);
                    // The CoSpace label chooses the game in which real robots play.
                    Click(form, "lb_GameCoSpace_Click");
                    using (new Dialogs().On<AddRealRobotForm>(f =>
                    {
                        // The port dialog's title tells which robot it is for, so each robot gets
                        // its own terminal.
                        Dialogs.AllControls(f).OfType<ComboBox>().Single().SelectedItem = f.Text.Contains("Blue") ? blueStandIn.Pty : redStandIn.Pty;
                        Dialogs.Click(f, "OK");
                    }))
                    {
                        // Blue is connected and selected before the game, as its button does;
                        // Red is connected in the game's setup step.
                        Assert.True(RCJ_ControlForm.ConectRealRobot(ref all.Real_Blue));
                        Call(form, "SelectRobot", all.Real_Blue);
                        // BeginInvoke delays the clicks until the setup form is shown and its
                        // message loop runs; the Real Red button connects red from inside the
                        // setup.
                        using (new Dialogs().On<RealbotConfigForm>(f => f.BeginInvoke((MethodInvoker)delegate
                        {
                            Dialogs.AllControls(f).OfType<Button>().Single(b => b.Name == "Real Red").PerformClick();
                            Dialogs.Click(f, "OK");
                        })))
                            Click(form, "pB_GamePlay_Click");
                    }
                    // Both robots receive STOP and then PLAY when the game starts, and the game
                    // runs in World2.
                    Assert.True(blueStandIn.Got("STOP") && blueStandIn.Got("PLAY"));
                    Assert.True(redStandIn.Got("STOP") && redStandIn.Got("PLAY"));
                    Assert.Equal(GameState.World2, GameInfo.game_state);

                    Dialogs.Pump(1500);
                    // With these options each robot's link reports a teleport; both teams' robots
                    // must be teleported, each with an info line.
                    Assert.True(GameInfo.BlueTeam.RobA.bTeleported && GameInfo.RedTeam.RobA.bTeleported);
                    Assert.True(HasLine(form, RobotID.Blue1, "Teleported") && HasLine(form, RobotID.Red1, "Teleported"));
                    // The blue score reads 200 after the teleports.
                    Assert.Equal(200, GameInfo.BlueTeam.Score);
                    // The virtual robots move to Field2 and stay inside it, checked in field
                    // coordinates (Z - 10).
                    Assert.False(all.Field2.IsOutField_NoFrame(all.Virtual_Blue.Position.X, all.Virtual_Blue.Position.Z - 10));
                    Assert.False(all.Field2.IsOutField_NoFrame(all.Virtual_Red.Position.X, all.Virtual_Red.Position.Z - 10));
                }
                finally { Close(form); }
            }
        }
    }
}

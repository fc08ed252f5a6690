/*
 * Exercises the simulated wheel-and-arm robot (aliased as Robot) and the forms around it. The
 * tests cover loading a compiled AI library, the sensor data array, sensing a field built from
 * bitmaps, the colour-coded camera frame, the colour editor, the debug window and the
 * state-machine editor. Private members of RCJ_ControlForm are reached through reflection, so the
 * Blue robot and its AI are set up by the form's own code. Dialog boxes are answered by Dialogs
 * handlers that are registered before the code that opens them runs. Most tests begin with
 * TestData.Fresh, whose returned folder holds scratch files.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CS.Base.Doc;
using CS.Rescue.Lib;
using CS.Rescue.Map;
using Microsoft.Robotics.Simulation.Engine;
using RED_StateMachine;
using Xunit;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Robot = CS.Rescue.Lib.DIY_WheelWithArm_RobotEntity;

namespace CS.Rescue.Tests
{
    public class RobotTests
    {
        /// <summary>
        /// Binding flags for the form's non-public instance fields and methods used below.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        /// <summary>
        /// Robot design file, resolved against CsRescueRoot by CSF.GetFullFile and also written
        /// into the form's configuration.
        /// </summary>
        const string Design = "User/Rescue/Robot/CsBot.rdi";

        /// <summary>The sample AI that the build compiles into the service's output folder.</summary>
        internal static string SampleAI
        {
            get
            {
                // Takes the newest SampleAI.so anywhere under src/bin, so an older build in
                // another output folder is not picked. First throws if none was built.
                return Directory.GetFiles(Path.Combine(TestData.RepoRoot, "src", "bin"), "SampleAI.so", SearchOption.AllDirectories)
                    .OrderByDescending(File.GetLastWriteTime).First();
            }
        }

        /// <summary>A robot of the standard design, far from every field unless placed on one.</summary>
        static Robot NewRobot(float x = 50, float z = 50, float yaw = 0)
        {
            // Yaw is a rotation about Y in degrees: the sensor-order test passes -90 and reads
            // back 270.
            return new Robot(CSF.GetFullFile(Design, CSFolder.CsRescueRoot), new Vector3(x, 0.022f, z), new Vector3(0, yaw, 0));
        }

        /// <summary>A control form with its virtual Blue robot made as the form makes it.</summary>
        static RCJ_ControlForm FormWithBlueRobot(out Robot robot)
        {
            RCJ_ControlForm form = new RCJ_ControlForm("key");
            // The private configuration gets the design file before AddCsBot_VirtualBlue runs. The
            // robot that method adds is then read from the private allEntities as Virtual_Blue.
            typeof(RCJ_ControlForm).GetField("sys_config", Private).SetValue(form, new Configuration { CsBot_RDI_File = Design });
            typeof(RCJ_ControlForm).GetMethod("AddCsBot_VirtualBlue", Private).Invoke(form, new object[] { new Vector3(60, 0.022f, 60), new Vector3() });
            robot = ((AllEntities)typeof(RCJ_ControlForm).GetField("allEntities", Private).GetValue(form)).Virtual_Blue;
            return form;
        }

        static void LoadBlueAI(RCJ_ControlForm form, string file, Dialogs dialogs)
        {
            // Registered before LoadAI_BLueA is invoked, because the dialog opens inside that
            // call. The first text box gets the library path and the last one gets the
            // image-process file.
            dialogs.On<LoadAIForm>(f =>
            {
                Dialogs.AllControls(f).OfType<TextBox>().First().Text = file;
                Dialogs.AllControls(f).OfType<TextBox>().Last().Text = "Camera.c";
                Dialogs.Click(f, "OK");
            });
            typeof(RCJ_ControlForm).GetMethod("LoadAI_BLueA", Private).Invoke(form, null);
        }

        [Fact]
        public void FormLoadsTheSampleAIWhichDrivesTheRobot()
        {
            TestData.Fresh();
            Robot robot;
            using (RCJ_ControlForm form = FormWithBlueRobot(out robot))
            using (Dialogs dialogs = new Dialogs())
            {
                LoadBlueAI(form, SampleAI, dialogs);
                // The team name comes from the loaded AI, and the image-process file typed into
                // the dialog is stored on RobA.
                Assert.Equal("Sample Team", GameInfo.BlueTeam.Name);
                Assert.Equal("Camera.c", GameInfo.BlueTeam.RobA.ImageProcessFile);

                Vector3 start = robot.Position;
                // Five updates of 0.1 s make 0.5 s, which at 6 cm/s is about 0.03 m forward,
                // checked against 0.02 m. X must stay unchanged to three decimals.
                robot.ExeAI(10, 0, 1);
                for (int i = 0; i < 5; i++) robot.Update(new FrameUpdate(0.1));
                // Nothing near: it drives straight ahead (+Z at yaw 0) at 3, 3 = 6 cm/s.
                Assert.True(robot.Position.Z > start.Z + 0.02f);
                Assert.Equal(start.X, robot.Position.X, 3);
                Assert.Contains("wander", robot.GetDebugInfo());
                robot.UnLoadAI();
            }
        }

        [Fact]
        public void FilesThatAreNoAIFailToLoad()
        {
            string root = TestData.Fresh();
            Robot robot;
            using (RCJ_ControlForm form = FormWithBlueRobot(out robot))
            using (Dialogs dialogs = new Dialogs().Answer("OK"))
            {
                // A missing file makes the form show a message containing "Failed to Load", which
                // the "OK" answer set up above closes.
                LoadBlueAI(form, Path.Combine(root, "NoSuch.so"), dialogs);
                Assert.Contains("Failed to Load", dialogs.Messages.Single());
            }

            string text = Path.Combine(root, "Text.so");
            File.WriteAllText(text, "not a library");
            // A text file with the .so extension is rejected by LoadAI.
            Assert.False(robot.LoadAI(text));

            string source = Path.Combine(root, "Other.c");
            // Builds a real shared library that exports CsBot_Step as an int rather than a
            // function. This step needs gcc on the path.
            File.WriteAllText(source, "int CsBot_Step;\n");
            string library = Path.Combine(root, "Other.so");
            Process.Start("gcc", "-shared -fPIC -o \"" + library + "\" \"" + source + "\"").WaitForExit();
            Assert.True(File.Exists(library));
            // That library is rejected as well, and no team name is left behind.
            Assert.False(robot.LoadAI(library));
            Assert.Equal("", robot.GetTeamName());
        }

        [Fact]
        public void CollectingAndDepositingFollowTheAIActions()
        {
            TestData.Fresh();
            Robot robot = NewRobot();
            // The gem is placed at the left colour sensor's position from RulePos_Unload, so that
            // sensor is over it when the AI runs.
            RE_GEM gem = new RE_GEM("TestGem", GemType.RedGem, robot.RulePos_Unload.Left_CS_Pos);
            SimulationEngine.GlobalInstancePort.Insert(gem);
            try
            {
                // The left colour sensor sees the gem and the sample AI collects it.
                Assert.True(robot.LoadAI(SampleAI));
                robot.ExeAI(10, 0, 0);
                // With the gem under the sensor, ExeAI must put the robot in FoundObj, and indices
                // 3 to 5 of the data hold the left sensor's reading of the gem.
                Assert.Equal(Robot.SearchState.FoundObj, robot.RobSearchState);
                int[] data;
                robot.GetData(out data);
                Assert.Equal(new[] { 230, 30, 30 }, data.Skip(3).Take(3));
                robot.StartSearch();
            }
            finally
            {
                // The gem is moved far away instead of being removed, well clear of the positions
                // the later tests use.
                gem.SetPose(new Vector3(2000, 0, 2000));
            }

            // A deposit holds the robot still for the deposit time, whatever the wheels are told.
            robot.ApplyOutput(new Robot.AIOutput { action = Robot.ActionDeposit, wheel_left = 3, wheel_right = 3 });
            // Seven updates of 0.25 s make 1.75 s. The robot must still be in UnloadingStart and
            // unmoved despite wheel speeds of 3. One more 0.25 s update after a collect action
            // should reach UnloadingEnd.
            Vector3 start = robot.Position;
            for (int i = 0; i < 7; i++) robot.Update(new FrameUpdate(0.25));
            Assert.Equal(Robot.SearchState.UnloadingStart, robot.RobSearchState);
            Assert.Equal(start, robot.Position);
            robot.ApplyOutput(new Robot.AIOutput { action = Robot.ActionCollect, wheel_left = 3, wheel_right = 3 });
            robot.Update(new FrameUpdate(0.25));
            Assert.Equal(Robot.SearchState.UnloadingEnd, robot.RobSearchState);

            // A teleport value set by an AI output is reported by GetTeleport and resets to 0 when
            // the AI is unloaded.
            robot.ApplyOutput(new Robot.AIOutput { teleport = 1 });
            Assert.Equal(1, robot.GetTeleport());
            robot.UnLoadAI();
            Assert.Equal(0, robot.GetTeleport());
        }

        [Fact]
        public void DataFollowsTheSensorPanelOrder()
        {
            TestData.Fresh();
            // No field lies under (50.2, 50.3), and the yaw of -90 is read back as 270 at index
            // 12.
            Robot robot = NewRobot(50.2f, 50.3f, -90);
            int[] data;
            Assert.True(robot.GetData(out data));
            // The array holds 14 values. Off every field, indices 0 to 2 read 200, and the
            // position pair at 9 and 10 reads 0 while pose updates are off.
            Assert.Equal(14, data.Length);
            Assert.Equal(new[] { 200, 200, 200 }, data.Take(3));
            Assert.Equal(new[] { 0, 0 }, data.Skip(9).Take(2));
            Assert.Equal(270, data[12]);

            // The positioning system gives centimetres from the map's bottom-left corner.
            robot.SetFieldOffset(new Vector3(51.2f, 0, 49.1f));
            robot.SetAIPoseUpdate(true);
            robot.GetData(out data);
            Assert.Equal(100, data[9], 1.0);
            Assert.Equal(120, data[10], 1.0);
            // In the blind area the position pair falls back to 0 even with pose updates on.
            robot.bInBlindArea = true;
            robot.GetData(out data);
            Assert.Equal(new[] { 0, 0 }, data.Skip(9).Take(2));
        }

        [Fact]
        public void SensorsMeasureTheField()
        {
            string root = TestData.Fresh();
            // A 2.4 x 1.8 m field at z = 30, 1 cm a pixel: the floor is green on the left half
            // (x > 0) and an obstacle spans z 0.3 to 0.4.
            string background = Path.Combine(root, "Background.bmp"), obstacle = Path.Combine(root, "Obstacle.bmp");
            // At 1 cm a pixel, 240 x 180 px covers the 2.4 x 1.8 m field. Pixel columns 0 to 119
            // are the x > 0 half, and obstacle rows 50 to 59 are z 0.3 to 0.4.
            using (Bitmap bmp = new Bitmap(240, 180))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Lime, 0, 0, 120, 180);
                bmp.Save(background);
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 0, 50, 240, 10);
                bmp.Save(obstacle);
            }
            // The obstacle bitmap is the last argument to InitFieldMapInfo, and FindField must
            // then return this field for a point at its centre.
            FieldDesigner field = new FieldDesigner { ID = 9, Position = new Microsoft.Robotics.PhysicalModel.Vector3(0, 0, 30) };
            field.field_info.BackGroundPic = background;
            field.InitFieldMapInfo("", "", "", "", obstacle);
            Assert.Same(field, FieldDesigner.FindField(new Vector3(0, 0, 30)));

            int[] data;
            // At (0, 30) the obstacle starts 0.3 m ahead and reads 30 cm; at z 30.1 it reads 20
            // cm. Turned to 180, the reading is 90 cm, the distance to the field's edge at z 30 -
            // 0.9.
            NewRobot(0, 30).GetData(out data);
            Assert.Equal(30, data[0], 1.0);
            // The robot straddles x = 0: indices 3 to 5 read the lime half and indices 6 to 8 read
            // the white half.
            Assert.Equal(new[] { 0, 255, 0, 255, 255, 255 }, data.Skip(3).Take(6));
            NewRobot(0, 30.1f).GetData(out data);
            Assert.Equal(20, data[0], 1.0);
            NewRobot(0, 30, 180).GetData(out data);
            Assert.Equal(90, data[0], 1.0);

            // The robot stops at the obstacle.
            Robot robot = NewRobot(0, 30.2f);
            // Driving at 5, 5 for 4 s, the robot must end between 30.28 and 30.3, short of the
            // obstacle's edge at z 30.3.
            robot.SetSpeed(5, 5);
            for (int i = 0; i < 40; i++) robot.Update(new FrameUpdate(0.1));
            Assert.InRange(robot.Position.Z, 30.28f, 30.3f);
        }

        [Fact]
        public void ColourCodedFrameShowsTheRanges()
        {
            TestData.Fresh();
            Robot next = NewRobot();
            // HSL mode, with one range covering hue and saturation 0 to 10 and intensity 250 to
            // 255. InitLookupTable is called after the range is added so that the table includes
            // it.
            next.bRGBColorSpace = false;
            // White (off every field) is H 0, S 0, I 255, which this range holds.
            next.colors.Add(new Robot.ColorRange("floor", 0, 10, 0, 10, 250, 255));
            next.InitLookupTable();
            next.bShowFrontCam = true;
            next.bColorCodedImage = true;
            // One 0.2 s update with the camera shown renders a 320 x 240 frame. The centre pixel,
            // over white, is expected in red because it matches the range.
            next.Update(new FrameUpdate(0.2));
            Assert.Equal(new Size(320, 240), next.FrontCamBMP.Size);
            Assert.Equal(Color.Red.ToArgb(), next.FrontCamBMP.GetPixel(160, 120).ToArgb());
        }

        [Fact]
        public void ColourEditorCancelRestoresTheSavedStateOnYesAndStaysOnNo()
        {
            TestData.Fresh();
            Robot robot = NewRobot();
            using (ColorDefinationForm form = new ColorDefinationForm(robot))
            {
                form.Show();
                // Add, rename and Save set the state to return to. The second Add and the HSL
                // switch come after the save and are unsaved.
                Dialogs.Click(form, "Add");
                robot.colors[0].Name = "red";
                Dialogs.Click(form, "Save");
                Dialogs.Click(form, "Add");
                Dialogs.AllControls(form).OfType<RadioButton>().Single(r => r.Text == "HSL").Checked = true;
                Assert.False(robot.bRGBColorSpace);
                Assert.Equal(2, robot.colors.Count);

                using (new Dialogs().Answer("No"))
                    Dialogs.Click(form, "Cancel");
                // Answering No to Cancel keeps the form open with both ranges.
                Assert.False(form.IsDisposed);
                Assert.Equal(2, robot.colors.Count);

                // The live range is renamed before the Yes cancel. Reading "red" afterwards shows
                // that the saved copy does not share that object.
                Robot.ColorRange edited = robot.colors[0];
                edited.Name = "changed";
                using (new Dialogs().Answer("Yes"))
                    Dialogs.Click(form, "Cancel");
                // Yes closes the form and restores the single range named "red" and RGB mode.
                Assert.True(form.IsDisposed);
                Assert.Equal("red", robot.colors.Single().Name);
                Assert.True(robot.bRGBColorSpace);
            }
        }

        [Fact]
        public void DebugWindowShowsTheChosenRobotsText()
        {
            using (RobotDebugInfo window = new RobotDebugInfo())
            {
                window.Show();
                // With Red chosen, DebugRobot reads 21, and only the text sent with false should
                // appear in the box, its \n turned into \r\n.
                Dialogs.AllControls(window).OfType<RadioButton>().First(r => r.Text == "Red").Checked = true;
                Assert.Equal(21, window.DebugRobot);
                window.UpdateDebugInfo("blue text", true);
                window.UpdateDebugInfo("time 3\nfront 20", false);
                Assert.Equal("time 3\r\nfront 20", Dialogs.AllControls(window).OfType<TextBox>().Single().Text);
            }
        }

        [Fact]
        public void EditorOpensTheSavedSourceBeforeTheSample()
        {
            TestData.Fresh();
            // A saved source in TemplateFolder under SourceName must be opened in place of the
            // sample, and the list box is expected to hold 14 entries.
            File.WriteAllText(Path.Combine(RED_StateMachineForm.TemplateFolder, RED_StateMachineForm.SourceName), "/* mine */");
            using (RED_StateMachineForm editor = new RED_StateMachineForm("", Design, CSCategory.SEC, CsBotType.DIY))
            {
                Assert.Equal("/* mine */", Dialogs.AllControls(editor).OfType<TextBox>().Single().Text);
                Assert.Equal(14, Dialogs.AllControls(editor).OfType<ListBox>().Single().Items.Count);
            }
        }
    }
}

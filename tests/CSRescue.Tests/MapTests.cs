/*
 * Checks how the sample map is unpacked and loaded into the two game fields, and what the loaded
 * fields answer: zones, field edges, background colour, free places for gems and robots, and reset
 * poses. LoadSampleFields unpacks the map archive into a fresh data folder and builds Field1 at Z
 * 0 and Field2 at Z 10 from the design file and each field's bitmaps; most tests then query one of
 * the two fields with field-local metres. Other tests cover saving and reloading the archive,
 * rewriting the obstacle bitmaps after a scene object moves, when a scene object is shown, and the
 * map library dialog. AssertClear and Dist take the coordinates from the class summary as their
 * reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CS.Base.Doc;
using CS.Rescue.Lib;
using CS.Rescue.Map;
using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Xna.Framework;
using RED_StateMachine;
using Xunit;

namespace CS.Rescue.Tests
{
    /// <summary>
    /// The sample map (data/User/Rescue/Map/SampleMap.zip), field-local metres: collection box
    /// x, z in [-0.15, 0.15]; trap x [0.5, 0.7], z [0.3, 0.5]; swamp x [-0.7, -0.4], z [0.3, 0.6];
    /// special zone x [-0.7, -0.4], z [-0.6, -0.3]; the box obstacle x [0.5, 0.7], z [-0.5, -0.3].
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// Used to reach the form's private config, field loader and entity list by reflection.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Every test writes under this folder after TestData.Fresh, so each starts from a fresh
        /// copy of the data.
        /// </summary>
        static string MapDir { get { return CSF.Get(CSFolder.Doc) + @"Rescue\Map\"; } }

        /// <summary>Unpacks the sample map and builds its two fields as LoadFields_M2016 does.</summary>
        static FieldDesigner[] LoadSampleFields(out VirtualEnv ve)
        {
            TestData.Fresh();
            // The archive is unpacked into Sec, where LoadFields_M2016 reads SEC maps from.
            CS.Archive.Archive.LoadFolder(MapDir + @"Sec\", MapDir + "SampleMap.zip");
            string design = MapDir + @"Sec\Design\";
            ve = ObjectXMLSerializer<VirtualEnv>.Load(design + "Field.fd");
            FieldDesigner[] fields = new FieldDesigner[2];
            for (int i = 0; i < 2; i++)
            {
                string dir = design + (i == 0 ? @"FieldA\" : @"FieldB\");
                fields[i] = new FieldDesigner();
                fields[i].field_info.BackGroundPic = dir + "Background.bmp";
                FieldWorld world = i == 0 ? ve.World1 : ve.World2;
                // Field i takes the world of the same index from the design file: FieldA gets
                // World1, FieldB gets World2.
                fields[i].LoadField2016(ref world, true);
                // Field2 stands 10 m further along Z, so positions on it are given with Z + 10 in
                // game coordinates.
                fields[i].Position = new Microsoft.Robotics.PhysicalModel.Vector3(0f, 0f, 10f * i);
                fields[i].ID = i + 1;
                // The bitmaps are passed in the order collection box, trap, special zone, swamp
                // land, obstacle.
                fields[i].InitFieldMapInfo(dir + "ObjectBox.bmp", dir + "Trap.bmp", dir + "SpecialZone.bmp",
                    dir + "SwampLand.bmp", dir + "Obstacle.bmp");
            }
            return fields;
        }

        /// <summary>
        /// Distance on the floor: Y is left out, so a height difference never counts.
        /// </summary>
        static float Dist(Vector3 a, Vector3 b)
        {
            return Vector3.Distance(new Vector3(a.X, 0, a.Z), new Vector3(b.X, 0, b.Z));
        }

        /// <summary>The point is at least `clear` from the box obstacle and from the field's edge.</summary>
        static void AssertClear(Vector3 p, float clear)
        {
            // dx and dz are how far the point lies outside the obstacle's X and Z ranges, 0 when
            // inside; for (0.9, 0, -0.4), dx = 0.2, dz = 0, distance 0.2.
            float dx = Math.Max(0, Math.Max(0.5f - p.X, p.X - 0.7f));
            float dz = Math.Max(0, Math.Max(-0.5f - p.Z, p.Z + 0.3f));
            // 0.015 m of slack is allowed, since placing works on a grid of bitmap pixels.
            Assert.True(Math.Sqrt(dx * dx + dz * dz) >= clear - 0.015f, "near the obstacle: " + p);
            // The field runs 1.2 m each way on X and 0.9 m each way on Z from its centre.
            Assert.True(Math.Abs(p.X) <= 1.2f - clear && Math.Abs(p.Z) <= 0.9f - clear, "near the edge: " + p);
        }

        [Fact]
        public void FormLoadsTheSampleMapIntoBothFields()
        {
            TestData.Fresh();
            using (RCJ_ControlForm form = new RCJ_ControlForm("key"))
            {
                Configuration config = new Configuration { Category = CSCategory.SEC };
                config.fieldFile = new FieldFile { FileName = "SampleMap.zip" };
                // The form's configuration is set by reflection so that the SEC sample map is
                // loaded without opening the form.
                typeof(RCJ_ControlForm).GetField("sys_config", Private).SetValue(form, config);
                typeof(RCJ_ControlForm).GetMethod("LoadFields_M2016", Private).Invoke(form, null);

                AllEntities all = (AllEntities)typeof(RCJ_ControlForm).GetField("allEntities", Private).GetValue(form);
                Assert.True(File.Exists(MapDir + "Sec/Design/FieldB/Obstacle.bmp"));
                Assert.Equal(10f, all.Field2.Position.Z);
                Assert.Same(all.Field2, FieldDesigner.GetField(2));
                // A point is found on Field2 at Z 10.8, while Z 5, between the two fields, belongs
                // to neither.
                Assert.Same(all.Field2, FieldDesigner.FindField(new Vector3(1f, 0f, 10.8f)));
                Assert.Null(FieldDesigner.FindField(new Vector3(0f, 0f, 5f)));
                Assert.Equal(240, all.FieldMap1.Width);
                // A camera frame shown in the map box leaves the field map it replaces usable.
                form.CameraImage = new System.Drawing.Bitmap(4, 4);
                // Setting a camera frame must leave the field map bitmap usable, still 240 pixels
                // wide.
                Assert.Equal(240, all.FieldMap1.Width);

                Assert.Equal(new[] { 0, 1, 2, 0 }, all.Field1.Gems.Select(g => g.ObjID));
                Assert.Equal(-0.9f, all.Field1.field_info.StartBlue.X);
                Assert.Equal(270f, all.Field2.field_info.StartRed.W);
                Assert.Equal(3, all.Field2.field_info.TeleportBlue.Count);
                Assert.Equal(-0.7f, all.Field2.field_info.TeleportRed[1].Z);
                Assert.Empty(all.Field1.field_info.TeleportBlue);

                Assert.Equal(2, all.EnObjs.Count);
                // 9.6 is Field2's Z of 10 plus the box obstacle's field Z of -0.4.
                Assert.Equal(9.6f, all.EnObjs[1].Position.Z, 4);
                Assert.EndsWith("Box.obj", all.EnObjs[1].State.Assets.Mesh);
                Assert.Equal(FieldObjectType.Start_Box, all.Field2.IsInObjectBox(0.1f, -0.1f));
            }
        }

        [Fact]
        public void EnvironmentCopyKeepsEachObjectsTransparencyAndID()
        {
            EnvCFG env = new EnvCFG();
            env.Objects.Add(new EnvObjPara { ObjFile = "Box.obj", bTransparent = true });
            EnvObjPara copy = ((EnvCFG)env.Clone()).Objects.Single();
            Assert.True(copy.bTransparent);
            Assert.Equal(env.Objects[0].MyID, copy.MyID);
        }

        [Fact]
        public void EachZoneBitmapMarksOnlyItsZone()
        {
            VirtualEnv ve;
            FieldDesigner f = LoadSampleFields(out ve)[1];

            // 0.14 is inside the collection box, 0.16 is past its side at 0.15, and a point off
            // the field is also reported as Out_Field.
            Assert.Equal(FieldObjectType.Start_Box, f.IsInObjectBox(0.14f, 0.14f));
            Assert.Equal(FieldObjectType.Out_Field, f.IsInObjectBox(0.16f, 0f));
            Assert.Equal(FieldObjectType.Out_Field, f.IsInObjectBox(2f, 0f));

            Assert.True(f.IsInTrap(0.6f, 0.4f));
            // X 0.45 is just left of the trap's side at 0.5.
            Assert.False(f.IsInTrap(0.45f, 0.4f));
            Assert.True(f.IsInSwampLand(-0.55f, 0.45f));
            // Z 0.25 is below the swamp's lower side at 0.3.
            Assert.False(f.IsInSwampLand(-0.55f, 0.25f));
            // IsInBlindArea answers for the special zone.
            Assert.True(f.IsInBlindArea(-0.55f, -0.45f));
            Assert.False(f.IsInBlindArea(-0.55f, 0.45f));
            // (0.69, -0.31) sits just inside the obstacle's corner; X 0.72 is past its side at
            // 0.7.
            Assert.True(f.IsObstacle(0.69f, -0.31f));
            Assert.False(f.IsObstacle(0.72f, -0.4f));
            Assert.False(f.IsInTrap(5f, 5f));

            Assert.Equal(System.Drawing.Color.FromArgb(255, 150, 0).ToArgb(), f.GetBackgroundColor(0f, 0f).ToArgb());
            Assert.Equal(System.Drawing.Color.FromArgb(200, 200, 200).ToArgb(), f.GetBackgroundColor(1f, 0f).ToArgb());
            // A point past the field's X edge of 1.2 reads as white.
            Assert.Equal(System.Drawing.Color.White.ToArgb(), f.GetBackgroundColor(1.3f, 0f).ToArgb());
        }

        [Fact]
        public void OffTheFieldIsOutBothWaysAndTheFrameOnlyWithIt()
        {
            VirtualEnv ve;
            FieldDesigner f = LoadSampleFields(out ve)[0];

            // X 1.25 is past the field's 1.2 m edge, so both tests say out.
            Assert.True(f.IsOutField_NoFrame(1.25f, 0f));
            Assert.True(f.IsOutField_WithFrame(1.25f, 0f));
            Assert.True(f.IsOutField_NoFrame(0f, -0.95f));

            // X 1.17 is on the field but inside the frame band near the edge, so only the frame
            // test says out; Z 0.87 near the 0.9 edge is the same.
            Assert.False(f.IsOutField_NoFrame(1.17f, 0f));
            Assert.True(f.IsOutField_WithFrame(1.17f, 0f));
            Assert.True(f.IsOutField_WithFrame(0.3f, 0.87f));

            // (1.1, 0.8) is clear of the frame band on both axes.
            Assert.False(f.IsOutField_NoFrame(1.1f, 0.8f));
            Assert.False(f.IsOutField_WithFrame(1.1f, 0.8f));
        }

        [Fact]
        public void PlacingAvoidsTheRobotOnThePointTheObstaclesAndTheEdge()
        {
            VirtualEnv ve;
            FieldDesigner f = LoadSampleFields(out ve)[1];
            Vector4 tp = f.field_info.TeleportBlue[0];
            Vector3 asked = new Vector3(tp.X, tp.Y, tp.Z);

            // A point with nothing near it is returned unchanged.
            Vector3 free = f.FindNearestPoint_ForPlacing(asked, null);
            Assert.Equal(asked, free);

            List<Vector3> robot = new List<Vector3> { new Vector3(asked.X, 0.022f, asked.Z) };
            Vector3 p = f.FindNearestPoint_ForPlacing(asked, robot);
            // With a robot on the point itself, the result is moved KeepAway away, give or take 3
            // cm, and stays clear of the obstacle and the edge.
            Assert.InRange(Dist(p, asked), FieldDesigner.KeepAway - 0.001f, FieldDesigner.KeepAway + 0.03f);
            AssertClear(p, FieldDesigner.Clearance);

            // A point in the middle of the obstacle is moved out, but less than 0.25 m.
            Vector3 onBox = f.FindNearestPoint_ForPlacing(new Vector3(0.6f, 0f, -0.4f), null);
            AssertClear(onBox, FieldDesigner.Clearance);
            Assert.True(Dist(onBox, new Vector3(0.6f, 0f, -0.4f)) < 0.25f);

            // A corner point off the field, with a robot near the corner, must still end on the
            // field, clear and at least KeepAway from the robot.
            Vector3 inCorner = f.FindNearestPoint_ForPlacing(new Vector3(1.3f, 0f, 1.0f),
                new List<Vector3> { new Vector3(1.1f, 0f, 0.8f) });
            AssertClear(inCorner, FieldDesigner.Clearance);
            Assert.True(Dist(inCorner, new Vector3(1.1f, 0f, 0.8f)) >= FieldDesigner.KeepAway - 0.001f);
        }

        [Fact]
        public void ResetKeepsThePenalisedHeadingAndTurnsARelocatedRobotToTheCentre()
        {
            VirtualEnv ve;
            FieldDesigner f = LoadSampleFields(out ve)[0];
            Vector3 outside = new Vector3(1.3f, 0.022f, 0f);
            List<Vector3> other = new List<Vector3> { new Vector3(1.1f, 0.022f, 0f) };

            // The last argument false keeps the robot's heading: Y rotation 30 comes back as W 30,
            // and the height stays 0.022.
            Vector4 penalty = f.FindNearestResetPoint(outside, new Vector3(0, 30, 0), other, false);
            Vector3 p = new Vector3(penalty.X, penalty.Y, penalty.Z);
            AssertClear(p, FieldDesigner.Clearance);
            Assert.True(Dist(p, other[0]) >= FieldDesigner.KeepAway - 0.001f);
            Assert.Equal(0.022f, penalty.Y);
            Assert.Equal(30f, penalty.W);

            // With true the robot's X stays at -0.9 and it is turned to a heading of 90 degrees.
            Vector4 relocate = f.FindNearestResetPoint(new Vector3(-0.9f, 0f, 0f), new Vector3(0, 30, 0), other, true);
            Assert.Equal(-0.9f, relocate.X);
            Assert.Equal(90f, relocate.W, 3);
        }

        [Fact]
        public void ArchiveRoundTripLeavesOutExcludedFiles()
        {
            TestData.Fresh();
            string root = MapDir + @"Work\";
            CS.Archive.Archive.LoadFolder(root, MapDir + "SampleMap.zip");
            // The upper-case .BIN file checks that excluding ".bin" ignores letter case.
            File.WriteAllText(root + @"Design\FieldA\cache.BIN", "x");
            File.WriteAllText(root + @"Design\Field.fd", "changed");

            // ExcludeFiles is static, so it is cleared before the test sets its own list.
            CS.Archive.Archive.ExcludeFiles.Clear();
            CS.Archive.Archive.ExcludeFiles.Add(".bin");
            CS.Archive.Archive.SaveFolder(root, "Design", MapDir + "Saved.zip");

            using (ZipArchive zip = ZipFile.OpenRead(MapDir + "Saved.zip"))
            {
                List<string> names = zip.Entries.Select(e => e.FullName).ToList();
                // Only the Design folder is saved, 14 entries in all, with the excluded file left
                // out.
                Assert.Equal(14, names.Count);
                Assert.All(names, n => Assert.StartsWith("Design/", n));
                Assert.Contains("Design/FieldB/SwampLand.bmp", names);
            }
            CS.Archive.Archive.LoadFolder(MapDir + @"Again\", MapDir + "Saved.zip");
            // Loading the saved archive again gives back the changed design file and the same
            // bitmap bytes.
            Assert.Equal("changed", File.ReadAllText(MapDir + @"Again\Design\Field.fd"));
            Assert.Equal(File.ReadAllBytes(root + @"Design\FieldB\Trap.bmp"), File.ReadAllBytes(MapDir + @"Again\Design\FieldB\Trap.bmp"));
        }

        [Fact]
        public void ObstacleBitmapFollowsAMovedAndTurnedObject()
        {
            VirtualEnv ve;
            LoadSampleFields(out ve);
            string design = MapDir + @"Sec\Design\";
            FieldObject box = ve.World2.FieldObjects.Single(o => o.ObjType == FieldObjectType.SceneObject);
            box.CX = 0f;
            box.CY = 0.5f;
            // The box is moved to (0, 0.5) on Field2 and turned 45 degrees; CY holds the field's
            // Z.
            box.Rot = 45f;

            // SaveObstacleBMP rewrites both fields' obstacle bitmaps from the changed design.
            new ObjToBMP().SaveObstacleBMP(design + @"Entity\", ve, design + @"FieldA\Obstacle.bmp", design + @"FieldB\Obstacle.bmp");

            // Test fields stand far from the game's fields, so that FindField never takes them for one.
            FieldDesigner b = new FieldDesigner { ID = 9, Position = new Microsoft.Robotics.PhysicalModel.Vector3(0, 0, 300) };
            b.InitFieldMapInfo(null, null, null, null, design + @"FieldB\Obstacle.bmp");
            Assert.True(b.IsObstacle(0f, 0.5f));
            // At 45 degrees the box's corners point along X and Z: (0.13, 0) from its centre
            // measures about 0.092 along each side and is inside, while (0.08, 0.08) measures
            // about 0.113 along one side and is outside.
            Assert.True(b.IsObstacle(0.13f, 0.5f));
            Assert.False(b.IsObstacle(0.08f, 0.58f));
            // Field B's old obstacle place is now free.
            Assert.False(b.IsObstacle(0.6f, -0.4f));
            FieldDesigner a = new FieldDesigner { ID = 9, Position = new Microsoft.Robotics.PhysicalModel.Vector3(0, 0, 300) };
            a.InitFieldMapInfo(null, null, null, null, design + @"FieldA\Obstacle.bmp");
            // Field A's obstacle is unchanged.
            Assert.True(a.IsObstacle(0.6f, -0.4f));
            Assert.False(a.IsObstacle(0.72f, -0.4f));
            using (System.Drawing.Image img = System.Drawing.Image.FromFile((design + "FieldB/Obstacle.bmp").Replace('\\', '/')))
                Assert.Equal(new System.Drawing.Size(240, 180), img.Size);
        }

        [Fact]
        public void SceneObjectShowsOnlyInItsTimeOnceTheGameRuns()
        {
            RE_TriAngleMeshEntity e = new RE_TriAngleMeshEntity(
                new Microsoft.Robotics.PhysicalModel.Vector3(0.6f, 0f, -0.4f), "Box.obj", null);
            // The object is shown from 10 s up to, but not at, 20 s of game time.
            e.SetShowTime(10, 20);
            Func<int, GameState, bool> shownAt = (seconds, state) =>
            {
                // GameInfo is static; the finally block puts the state and time back for other
                // tests.
                GameInfo.game_state = state;
                GameInfo.elapse_time = TimeSpan.FromSeconds(seconds);
                e.Update(new FrameUpdate(0.02));
                return e.Shown;
            };
            try
            {
                // Outside a running game, Ready and Pause, the show time is not used: Ready always
                // shows the object and Pause hides it.
                Assert.True(shownAt(0, GameState.Ready));
                Assert.False(shownAt(5, GameState.World1));
                Assert.True(shownAt(15, GameState.World1));
                Assert.False(shownAt(20, GameState.World2));
                Assert.False(shownAt(25, GameState.Pause));
                Assert.True(shownAt(25, GameState.Ready));
                // Hiding the object leaves its position as it was.
                Assert.Equal(-0.4f, e.Position.Z);
                // A show time of 0, 0 means the object is always shown.
                e.SetShowTime(0, 0);
                Assert.True(shownAt(500, GameState.World2));
            }
            finally
            {
                GameInfo.game_state = GameState.Ready;
                GameInfo.elapse_time = TimeSpan.Zero;
            }
        }

        [Fact]
        public void FieldLibraryListsTheMapsAndTheirSceneObjects()
        {
            TestData.Fresh();
            List<string> maps = null, objects = null;
            // The library form is read while it is shown and closed from the handler, so
            // ShowDialog returns.
            using (new Dialogs().On<FieldLibForm>(f =>
            {
                List<ListBox> lists = Dialogs.AllControls(f).OfType<ListBox>().ToList();
                maps = lists[0].Items.Cast<object>().Select(o => o.ToString()).ToList();
                objects = lists[1].Items.Cast<object>().Select(o => o.ToString()).ToList();
                Dialogs.Click(f, "Close");
            }))
            {
                new FieldLibForm().ShowDialog();
            }
            Assert.Equal(new[] { "SampleMap.zip" }, maps);
            // Each scene object is listed with its index, mesh, show time and a placement value,
            // here 2.
            Assert.Equal(new[] { "0: Box.obj  shown 0-0 s  placed 2" }, objects);
        }
    }
}

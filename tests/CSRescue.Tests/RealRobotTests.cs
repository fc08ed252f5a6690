/*
 * Drives WheelBot_Real against robot_standin.py, a Python process that opens a pseudo-terminal,
 * prints the pty path as its first line, and prints "GOT <command>" lines for the commands it is
 * sent. StandIn starts that process, collects its output and publishes the pty through the
 * COMPortInfo.PortsSetting environment variable, which the port list then includes. Disposing
 * StandIn kills the process and clears the variable. WaitFor polls each condition, because output
 * arrives on another thread and replies come later than the calls that cause them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CS.Base.ZigbeeCOM;
using CS.Rescue.Lib;
using Xunit;

namespace CS.Rescue.Tests
{
    /// <summary>The real robots over their serial link, with the stand-in robot on a pseudo-terminal.</summary>
    public class RealRobotTests
    {
        /// <summary>Runs stubs/RobotStandIn/robot_standin.py and collects what it prints.</summary>
        internal sealed class StandIn : IDisposable
        {
            readonly Process process;
            /// <summary>
            /// Filled by the output-reading thread, so every access takes the lock on it.
            /// </summary>
            readonly List<string> lines = new List<string>();
            public readonly string Pty;

            public StandIn(string args)
            {
                // Walks up from the test output folder through its parents until one of them
                // contains stubs/RobotStandIn.
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "RobotStandIn"))) dir = dir.Parent;
                string script = Path.Combine(dir.FullName, "stubs", "RobotStandIn", "robot_standin.py");
                process = new Process();
                process.StartInfo = new ProcessStartInfo("python3", "\"" + script + "\" " + args)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                };
                process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
                process.Start();
                process.BeginOutputReadLine();
                // The first printed line is taken as the pty path, and the test fails if no line
                // arrives within 5 s.
                Assert.True(WaitFor(() => { lock (lines) return lines.Count > 0; }, 5000), "the stand-in printed no pty");
                lock (lines) Pty = lines[0];
                // Setting PortsSetting to the pty makes COMPortInfo list it, which the first test
                // asserts after calling Update_COMPortsInfo.
                Environment.SetEnvironmentVariable(COMPortInfo.PortsSetting, Pty);
            }

            public bool Got(string command)
            {
                // Matches a whole line, so "GOT S 0 0" would not satisfy a request for "S 0".
                // Waits up to 3 s.
                return WaitFor(() => { lock (lines) return lines.Contains("GOT " + command); }, 3000);
            }

            public void Kill()
            {
                // The HasExited check lets Kill run again from Dispose after an earlier call.
                // WaitForExit makes sure the process has ended before the caller goes on.
                if (!process.HasExited) process.Kill();
                process.WaitForExit();
            }

            public void Dispose()
            {
                Kill();
                // Clearing the variable keeps this pty out of the port lists seen by later tests.
                Environment.SetEnvironmentVariable(COMPortInfo.PortsSetting, null);
            }
        }

        /// <summary>
        /// Checks the condition at once and then every 20 ms. Returns true as soon as it holds and
        /// false once the deadline has passed; 2000 ms allows about 100 checks.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        [Fact]
        public void RobotIsFoundConnectedDrivenAndRead()
        {
            // These arguments go to the script. The test later waits up to 3 s for GetTeleport to
            // read 2.
            using (var standIn = new StandIn("--teleport-after 1 --teleport 2"))
            {
                COMPortInfo.Update_COMPortsInfo();
                Assert.Contains(standIn.Pty, COMPortInfo.GetUSBComPort());

                var robot = new WheelBot_Real("Real Blue");
                try
                {
                    // As the form's connect step: the dialog picks the port and the ID.
                    var dlg = new AddRealRobotForm(robot.nickname, robot.MyID);
                    // The handler fills the form's only combo box and number box and presses OK.
                    // ShowDialog returns after that, and PortPara and RobotID carry the choice
                    // into Connect.
                    using (new Dialogs().On<AddRealRobotForm>(f =>
                    {
                        Dialogs.AllControls(f).OfType<ComboBox>().Single().SelectedItem = standIn.Pty;
                        Dialogs.AllControls(f).OfType<NumericUpDown>().Single().Value = 7;
                        Dialogs.Click(f, "OK");
                    }))
                        Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                    Assert.Equal(standIn.Pty, dlg.PortPara);
                    Assert.True(robot.Connect(dlg.PortPara, dlg.RobotID));
                    Assert.True(robot.bConnected);
                    // The ID 7 picked in the dialog should reach the script as "ID 7" and come
                    // back through GetID.
                    Assert.True(standIn.Got("ID 7"));
                    Assert.Contains("ID 7", robot.GetID());

                    robot.SetSpeed(3, -3);
                    Assert.True(standIn.Got("S 3 -3"));
                    robot.Play();
                    Assert.True(standIn.Got("PLAY"));

                    int[] data = null;
                    // GetData can return false before a reading has arrived, so it is polled. The
                    // 14 values must match the script's output exactly and in order.
                    Assert.True(WaitFor(() => robot.GetData(out data), 2000));
                    Assert.Equal(new[] { 40, 25, 30, 200, 180, 40, 30, 60, 220, 120, 90, 0, 270, 2 }, data);

                    Assert.True(WaitFor(() => robot.GetTeleport() == 2, 3000));
                    // DetectUnplug returns 0 while the link is up. The next test shows it turning
                    // negative once the script has ended.
                    Assert.Equal(0, ZigBeeCom.DetectUnplug());
                }
                finally
                {
                    robot.Close();
                }
                // Close is expected to send a zero speed and to clear bConnected.
                Assert.True(standIn.Got("S 0 0"));
                Assert.False(robot.bConnected);
            }
        }

        [Fact]
        public void LostRobotIsDetectedUntilClosed()
        {
            using (var standIn = new StandIn(""))
            {
                var robot = new WheelBot_Real("Real Red");
                Assert.True(robot.Connect(standIn.Pty, 2));
                // Ending the process while the robot is connected must make DetectUnplug negative
                // within 2 s.
                standIn.Kill();
                Assert.True(WaitFor(() => ZigBeeCom.DetectUnplug() < 0, 2000));

                // The form closes both robots on a negative answer; after that nothing is lost.
                robot.Close();
                Assert.Equal(0, ZigBeeCom.DetectUnplug());
                COMPortInfo.Update_COMPortsInfo();
                // With the process gone, its pty must not appear in a freshly built port list.
                Assert.DoesNotContain(standIn.Pty, COMPortInfo.GetUSBComPort());
            }
        }

        [Fact]
        public void ConnectFailsWithoutAnAnsweringRobot()
        {
            var robot = new WheelBot_Real("Real Blue");
            // The path has no device behind it, so Connect fails, and Close on a robot that never
            // connected returns -1.
            Assert.False(robot.Connect("/dev/ttyUSB-none", 1));
            Assert.False(robot.bConnected);
            Assert.Equal(-1, robot.Close());
        }
    }
}

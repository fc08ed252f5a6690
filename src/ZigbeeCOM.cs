using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace CS.Base.ZigbeeCOM
{
    /// <summary>
    /// The serial ports a real robot's radio can sit on: USB serial ports (/dev/ttyUSB*,
    /// /dev/ttyACM*; on Windows every COM port) and the ports named by the setting
    /// CSR_SERIAL_PORTS (device paths separated by the system's path separator, ':' on Linux).
    /// The form's own thread refreshes the list every second; the UI thread reads it.
    /// </summary>
    public static class COMPortInfo
    {
        public const string PortsSetting = "CSR_SERIAL_PORTS";

        static readonly object sync = new object();
        static List<string> ports = new List<string>();

        public static void Update_COMPortsInfo()
        {
            List<string> found = new List<string>();
            if (IsWindows())
                found.AddRange(SerialPort.GetPortNames());
            else if (Directory.Exists("/dev"))
            {
                found.AddRange(Directory.GetFiles("/dev", "ttyUSB*"));
                found.AddRange(Directory.GetFiles("/dev", "ttyACM*"));
            }
            found.Sort(StringComparer.Ordinal);

            string setting = Environment.GetEnvironmentVariable(PortsSetting);
            if (!string.IsNullOrEmpty(setting))
            {
                foreach (string port in setting.Split(new char[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!found.Contains(port) && IsPresent(port)) found.Add(port);
                }
            }

            lock (sync) ports = found;
        }

        /// <summary>A copy of the list made by the last Update_COMPortsInfo.</summary>
        public static List<string> GetUSBComPort()
        {
            lock (sync) return new List<string>(ports);
        }

        /// <summary>Whether the port's device is there now.</summary>
        internal static bool IsPresent(string port)
        {
            if (IsWindows()) return Array.IndexOf(SerialPort.GetPortNames(), port) >= 0;
            return File.Exists(port);
        }

        internal static bool IsWindows()
        {
            return Path.DirectorySeparatorChar == '\\';
        }
    }

    // The protocol between the platform and a real robot (ASCII lines ending in "\n", 9600 baud, 8N1):
    //   platform -> robot   "ID <n>"             addresses the robot with ID n (sent on connect)
    //                       "S <left> <right>"   wheel speeds
    //                       "PLAY", "PAUSE", "STOP"   the robot's game state
    //   robot -> platform   "OK <command>"       acknowledges each command, echoing it
    //                       "D v1 ... v14 T<k>"  the sensor values in the sensor panel's order, that
    //                                            is the standard design's (CsBot.rdi): US_Front US_Left
    //                                            US_Right, CS_Left R G B, CS_Right R G B, Position_X
    //                                            Position_Y, SuperObj_Num, Compass, LoadedObjects;
    //                                            and the teleport wish k (0 = none, k = teleport point k)
    // Lines of any other form are ignored. The radio can lose lines, so the platform resends the
    // last speed on every tick, and a game state until the robot acknowledges it.

    /// <summary>
    /// The radio link to one real robot over a serial port. On Windows the port is a SerialPort;
    /// elsewhere the device file is opened directly and set raw with stty, because Mono's
    /// SerialPort refuses devices without modem lines, such as pseudo-terminals.
    /// </summary>
    public class ZigBeeCom
    {
        public const int BaudRate = 9600;

        static readonly List<ZigBeeCom> openLinks = new List<ZigBeeCom>();

        public readonly string PortName;
        Stream stream;
        Thread reader;
        volatile bool closing;
        volatile bool failed;
        readonly object sync = new object();
        readonly HashSet<string> acks = new HashSet<string>();
        int[] sensors;
        int teleport;

        ZigBeeCom(string portName)
        {
            PortName = portName;
        }

        /// <summary>Opens the port and starts reading; null when the port cannot be opened.</summary>
        public static ZigBeeCom Open(string portName)
        {
            ZigBeeCom link = new ZigBeeCom(portName);
            try
            {
                if (COMPortInfo.IsWindows())
                {
                    SerialPort port = new SerialPort(portName, BaudRate, Parity.None, 8, StopBits.One);
                    port.ReadTimeout = 100;
                    port.WriteTimeout = 500;
                    port.Open();
                    link.stream = port.BaseStream;
                }
                else
                {
                    link.stream = new FileStream(portName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                    // Raw 8-bit line; a read returns after 0.1 s even when nothing came.
                    using (Process stty = Process.Start(new ProcessStartInfo("stty",
                        "-F \"" + portName + "\" " + BaudRate + " raw -echo min 0 time 1") { UseShellExecute = false }))
                    {
                        if (!stty.WaitForExit(2000) || stty.ExitCode != 0) throw new IOException("stty failed on " + portName);
                    }
                }
            }
            catch (Exception)
            {
                link.CloseStream();
                return null;
            }
            link.reader = new Thread(link.ReadLoop);
            link.reader.IsBackground = true;
            link.reader.Start();
            lock (openLinks) openLinks.Add(link);
            return link;
        }

        public void Close()
        {
            lock (openLinks) openLinks.Remove(this);
            closing = true;
            if (reader != null) reader.Join(1000);
            CloseStream();
        }

        void CloseStream()
        {
            if (stream == null) return;
            try { stream.Close(); }
            catch (Exception) { }
            // A stream whose last write failed would throw again when finalized.
            GC.SuppressFinalize(stream);
        }

        /// <summary>Negative when a link is lost (its device vanished or its I/O failed), else 0.</summary>
        public static int DetectUnplug()
        {
            lock (openLinks)
            {
                foreach (ZigBeeCom link in openLinks)
                {
                    if (link.failed || !COMPortInfo.IsPresent(link.PortName)) return -1;
                }
            }
            return 0;
        }

        /// <summary>Sends one command line; false when the write failed.</summary>
        public bool Send(string command)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(command + "\n");
            try
            {
                lock (stream)
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                return true;
            }
            catch (Exception)
            {
                failed = true;
                return false;
            }
        }

        /// <summary>Whether the robot acknowledged the command since the last call for it; the record is taken.</summary>
        public bool TakeAck(string command)
        {
            lock (sync) return acks.Remove(command);
        }

        /// <summary>Sends the command until it is acknowledged or the time (ms) is up.</summary>
        public bool SendAndWait(string command, int milliseconds)
        {
            TakeAck(command);
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (!Send(command)) return false;
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(20);
                    if (TakeAck(command)) return true;
                }
            }
            return false;
        }

        /// <summary>The last sensor values received, or false when none came yet.</summary>
        public bool GetSensors(out int[] values, out int teleportWish)
        {
            lock (sync)
            {
                values = sensors == null ? new int[0] : (int[])sensors.Clone();
                teleportWish = teleport;
                return sensors != null;
            }
        }

        void ReadLoop()
        {
            byte[] buffer = new byte[256];
            StringBuilder line = new StringBuilder();
            while (!closing)
            {
                int n;
                try
                {
                    n = stream.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    if (!closing) failed = true;
                    return;
                }
                if (n == 0)
                {
                    // Nothing came in time (or the device hung up, which DetectUnplug sees).
                    Thread.Sleep(10);
                    continue;
                }
                for (int i = 0; i < n; i++)
                {
                    char c = (char)buffer[i];
                    if (c == '\n')
                    {
                        Receive(line.ToString().Trim());
                        line.Length = 0;
                    }
                    else if (line.Length < 200) line.Append(c);
                }
            }
        }

        void Receive(string line)
        {
            if (line.StartsWith("OK "))
            {
                lock (sync)
                {
                    if (acks.Count > 50) acks.Clear();
                    acks.Add(line.Substring(3));
                }
                return;
            }
            string[] parts = line.Split(' ');
            int last = parts.Length - 1;
            if (last < 1 || parts[0] != "D" || !parts[last].StartsWith("T")) return;
            int[] values = new int[last - 1];
            int wish;
            for (int i = 0; i < values.Length; i++)
            {
                if (!int.TryParse(parts[i + 1], out values[i])) return;
            }
            if (!int.TryParse(parts[last].Substring(1), out wish)) return;
            lock (sync)
            {
                sensors = values;
                teleport = wish;
            }
        }
    }
}

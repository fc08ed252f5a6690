// Stand-in for DirectInput game-pad access. No device is attached on this machine; a device can be
// attached by hand (Attach) and its state set, which is what the program then reads.
using System;
using System.Collections.Generic;

namespace Microsoft.Robotics.Input
{
    public class JoystickState
    {
        public bool[] Buttons = new bool[12];
        public int X, Y, Z, Rx, Ry, Rz;
    }

    public class Device : IDisposable
    {
        public string ProductName { get; private set; }
        public JoystickState State = new JoystickState();
        public bool Disposed { get; private set; }

        public Device(string productName) { ProductName = productName; }

        /// <summary>A copy of the device's current state.</summary>
        public JoystickState GetState()
        {
            return new JoystickState { Buttons = (bool[])State.Buttons.Clone(), X = State.X, Y = State.Y, Z = State.Z, Rx = State.Rx, Ry = State.Ry, Rz = State.Rz };
        }

        public void Dispose() { Disposed = true; }
    }

    public class DirectInput : IDisposable
    {
        static readonly List<Device> attached = new List<Device>();

        /// <summary>Attaches a device, as plugging in a game pad would.</summary>
        public static void Attach(Device device) { lock (attached) attached.Add(device); }
        public static void DetachAll() { lock (attached) attached.Clear(); }

        public IEnumerable<Device> Devices { get { lock (attached) return new List<Device>(attached); } }

        public void Dispose() { }
    }
}

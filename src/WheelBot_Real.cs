using System;
using System.IO;
using Microsoft.Robotics.Simulation.Engine;
using CS.Base.Doc;
using CS.Base.RobotDesign;
using CS.Base.ZigbeeCOM;

namespace CS.Rescue.Lib
{
    /// <summary>
    /// A real robot in the scene, driven over its radio link (the protocol is in ZigBeeCom). It
    /// stays parked off the fields; the platform sends it speeds and game states and reads its
    /// sensor values and teleport wish.
    /// </summary>
    public class WheelBot_Real : VisualEntity
    {
        /// <summary>The standard design whose sensors a real robot reports, in the data tree.</summary>
        public const string DesignFile = "User/Rescue/Robot/CsBot.rdi";

        public string nickname;
        public int MyID;
        public bool bConnected;

        ZigBeeCom link;
        string lastSpeed;
        string pendingState;

        public WheelBot_Real(string nickname)
        {
            this.nickname = nickname;
            State.Name = nickname;
        }

        /// <summary>
        /// Opens the port and addresses the robot with the ID; true when the robot answered.
        /// </summary>
        public bool Connect(string portPara, int robotID)
        {
            Close();
            if (string.IsNullOrEmpty(portPara)) return false;

            ZigBeeCom opened = ZigBeeCom.Open(portPara);
            if (opened == null) return false;
            if (!opened.SendAndWait("ID " + robotID, 1000))
            {
                opened.Close();
                return false;
            }

            link = opened;
            MyID = robotID;
            lastSpeed = null;
            pendingState = null;
            bConnected = true;
            return true;
        }

        /// <summary>Stops the robot's wheels and closes the link; -1 when it was not connected.</summary>
        public int Close()
        {
            bConnected = false;
            if (link == null) return -1;
            link.Send("S 0 0");
            link.Close();
            link = null;
            return 0;
        }

        public string GetID()
        {
            if (link == null) return nickname + ": not connected";
            return nickname + ": ID " + MyID + " on " + link.PortName;
        }

        public void SetSpeed(int left, int right)
        {
            lastSpeed = "S " + left + " " + right;
            if (link != null) link.Send(lastSpeed);
        }

        /// <summary>
        /// Called every tick: the last speed is sent again, and a game state until the robot
        /// acknowledged it, since the radio can lose lines.
        /// </summary>
        public void ReSendCmd()
        {
            if (link == null) return;
            if (pendingState != null)
            {
                if (link.TakeAck(pendingState)) pendingState = null;
                else link.Send(pendingState);
            }
            if (lastSpeed != null) link.Send(lastSpeed);
        }

        public void Play() { SendState("PLAY"); }
        public void Pause() { SendState("PAUSE"); }
        public void Stop() { SendState("STOP"); }

        void SendState(string command)
        {
            if (link == null) return;
            link.TakeAck(command);
            pendingState = command;
            link.Send(command);
        }

        /// <summary>The robot's teleport wish (0 = none; k picks teleport point k).</summary>
        public int GetTeleport()
        {
            int[] values;
            int teleport;
            if (link == null || !link.GetSensors(out values, out teleport)) return 0;
            return DIY_WheelWithArm_RobotEntity.IsTeleportPoint(teleport) ? teleport : 0;
        }

        /// <summary>The last sensor values, in the sensor panel's order; false when none came yet.</summary>
        public bool GetData(out int[] data)
        {
            int teleport;
            if (link == null)
            {
                data = new int[0];
                return false;
            }
            return link.GetSensors(out data, out teleport);
        }

        /// <summary>
        /// The standard design (its sensors are the ones a real robot reports) from the data tree;
        /// a design without components when the file is missing or unreadable.
        /// </summary>
        public RE_Interface Get_RE_Interface()
        {
            return RE_Interface.Load(CSF.GetFullFile(DesignFile, CSFolder.CsRescueRoot));
        }
    }
}

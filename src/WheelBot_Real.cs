using Microsoft.Robotics.Simulation.Engine;
using CS.Base.RobotDesign;

namespace CS.Rescue.Lib
{
    public class WheelBot_Real : VisualEntity
    {
        public string nickname;
        public int MyID;
        public bool bConnected;
        public WheelBot_Real(string nickname) { this.nickname = nickname; State.Name = nickname; }
        public bool Connect(string portPara, int robotID) { return false; }
        public int Close() { bConnected = false; return 0; }
        public string GetID() { return MyID.ToString(); }
        public void SetSpeed(int left, int right) { }
        public void ReSendCmd() { }
        public void Play() { }
        public void Pause() { }
        public void Stop() { }
        public int GetTeleport() { return 0; }
        public bool GetData(out int[] data) { data = new int[0]; return false; }
        public RE_Interface Get_RE_Interface() { return new RE_Interface(); }
    }
}

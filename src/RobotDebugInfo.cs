using System.Windows.Forms;

namespace CS.Rescue.Lib
{
    public class RobotDebugInfo : Form
    {
        public int DebugRobot = 11;
        public void UpdateDebugInfo(string text, bool isBlue) { }
    }
}

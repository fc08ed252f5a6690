using System.Drawing;
using System.Windows.Forms;

namespace RED_StateMachine
{
    public class RED_StateMachineForm : Form
    {
        public RED_StateMachineForm(string aiString, string rdiFile, CSCategory category, CsBotType botType) { }
        public static Bitmap GetComponentImage(int component) { return new Bitmap(24, 24); }
    }
}

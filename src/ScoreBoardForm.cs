using System.Collections.Generic;
using System.Windows.Forms;

namespace CS.Rescue
{
    public class ScoreBoardForm : Form
    {
        public int StableCount;
        public void UpdateInfo(string time, List<RCJ_ControlForm.SBInfoItem> items) { }
    }
}

using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace CS.Rescue
{
    /// <summary>
    /// The scoreboard: both teams' names and scores from GameInfo, the time left and the latest
    /// event lines of each team. The control form's tick calls UpdateInfo; StableCount counts
    /// those calls from the moment the board is shown, so the tick can bring the control form
    /// to the front for a few ticks after the board appears.
    /// </summary>
    public class ScoreBoardForm : Form
    {
        /// <summary>How many of each team's latest event lines the board shows.</summary>
        public const int LinesShown = 6;

        public int StableCount;

        Label lb_Time;
        Label lb_BlueName, lb_BlueScore, lb_BlueInfo;
        Label lb_RedName, lb_RedScore, lb_RedInfo;

        public ScoreBoardForm()
        {
            Text = "Score Board";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            BackColor = Color.Black;
            ClientSize = new Size(480, 230);

            lb_Time = NewLabel("lb_Time", 180, 8, 120, 40, 20, Color.White);
            lb_Time.TextAlign = ContentAlignment.MiddleCenter;
            lb_BlueName = NewLabel("lb_BlueName", 8, 52, 228, 22, 11, Color.DeepSkyBlue);
            lb_BlueScore = NewLabel("lb_BlueScore", 8, 74, 228, 34, 20, Color.DeepSkyBlue);
            lb_BlueInfo = NewLabel("lb_BlueInfo", 8, 110, 228, 114, 8, Color.White);
            lb_RedName = NewLabel("lb_RedName", 244, 52, 228, 22, 11, Color.Red);
            lb_RedScore = NewLabel("lb_RedScore", 244, 74, 228, 34, 20, Color.Red);
            lb_RedInfo = NewLabel("lb_RedInfo", 244, 110, 228, 114, 8, Color.White);
        }

        Label NewLabel(string name, int x, int y, int width, int height, float fontSize, Color color)
        {
            Label label = new Label();
            label.Name = name;
            label.Location = new Point(x, y);
            label.Size = new Size(width, height);
            label.Font = new Font(FontFamily.GenericSansSerif, fontSize);
            label.ForeColor = color;
            Controls.Add(label);
            return label;
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            if (Visible) StableCount = 0;
            base.OnVisibleChanged(e);
        }

        /// <summary>Shows the time left, the teams' names and scores and each team's latest lines.</summary>
        public void UpdateInfo(string time, List<RCJ_ControlForm.SBInfoItem> items)
        {
            if (Visible && StableCount < int.MaxValue) StableCount++;

            SetText(lb_Time, time.Trim());
            SetText(lb_BlueName, GameInfo.BlueTeam.Name);
            SetText(lb_BlueScore, GameInfo.BlueTeam.Score.ToString());
            SetText(lb_RedName, GameInfo.RedTeam.Name);
            SetText(lb_RedScore, GameInfo.RedTeam.Score.ToString());
            SetText(lb_BlueInfo, LatestLines(items, RobotID.Blue1));
            SetText(lb_RedInfo, LatestLines(items, RobotID.Red1));
        }

        static string LatestLines(List<RCJ_ControlForm.SBInfoItem> items, RobotID robID)
        {
            List<string> lines = new List<string>();
            for (int i = items.Count - 1; i >= 0 && lines.Count < LinesShown; i--)
                if (items[i].robID == robID) lines.Insert(0, items[i].ShowInfo);
            StringBuilder text = new StringBuilder();
            foreach (string line in lines) text.AppendLine(line);
            return text.ToString();
        }

        /// <summary>The tick calls UpdateInfo every 50 ms: only a changed text is set, so the board does not flicker.</summary>
        static void SetText(Label label, string text)
        {
            if (label.Text != text) label.Text = text;
        }
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace CS.Rescue.Lib
{
    /// <summary>
    /// The AI debug window: shows the debug text of the robot chosen with its two buttons
    /// (DebugRobot 11 for Blue, 21 for Red).
    /// </summary>
    public class RobotDebugInfo : Form
    {
        public int DebugRobot = 11;

        readonly TextBox textInfo = new TextBox();
        readonly RadioButton radioBlue = new RadioButton();
        readonly RadioButton radioRed = new RadioButton();

        public RobotDebugInfo()
        {
            Text = "AI Debug";
            ClientSize = new Size(360, 260);

            radioBlue.Text = "Blue";
            radioBlue.Location = new Point(10, 8);
            radioBlue.Checked = true;
            radioBlue.CheckedChanged += delegate { if (radioBlue.Checked) DebugRobot = 11; };
            radioRed.Text = "Red";
            radioRed.Location = new Point(120, 8);
            radioRed.CheckedChanged += delegate { if (radioRed.Checked) DebugRobot = 21; };

            textInfo.Multiline = true;
            textInfo.ReadOnly = true;
            textInfo.ScrollBars = ScrollBars.Vertical;
            textInfo.Font = new Font(FontFamily.GenericMonospace, 9f);
            textInfo.Location = new Point(10, 38);
            textInfo.Size = new Size(340, 212);
            textInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Controls.Add(radioBlue);
            Controls.Add(radioRed);
            Controls.Add(textInfo);
        }

        /// <summary>Shows the debug text of the robot (Blue when isBlue) that the window follows.</summary>
        public void UpdateDebugInfo(string text, bool isBlue)
        {
            if (isBlue != (DebugRobot == 11)) return;
            // The AI's text may end lines with \n alone; the text box needs \r\n.
            string shown = (text ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            if (textInfo.Text != shown) textInfo.Text = shown;
        }
    }
}

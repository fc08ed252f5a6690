using System.Drawing;

namespace CS.Rescue.Properties
{
    /// <summary>
    /// The control form's images. The artwork is not part of the project: each image is a blank
    /// placeholder of the size its control shows, plain grey where it stands for a button so the
    /// button can be found (lighter when selected, darker when disabled).
    /// </summary>
    internal static class Resources
    {
        static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        static Bitmap Plain(int width, int height, Color color)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
            return bmp;
        }

        internal static Bitmap Game_Play_Normal { get { return Plain(32, 32, Color.Gray); } }
        internal static Bitmap Game_Play_Disable { get { return Plain(32, 32, Color.DimGray); } }
        internal static Bitmap Game_Pause_Normal { get { return Plain(32, 32, Color.Gray); } }
        internal static Bitmap Game_Pause_Disable { get { return Plain(32, 32, Color.DimGray); } }
        internal static Bitmap Game_Stop_Normal { get { return Plain(32, 32, Color.Gray); } }
        internal static Bitmap Game_Stop_Disable { get { return Plain(32, 32, Color.DimGray); } }
        internal static Bitmap Game_Reset_Normal { get { return Plain(32, 32, Color.Gray); } }
        internal static Bitmap Game_Reset_Disable { get { return Plain(32, 32, Color.DimGray); } }
        internal static Bitmap Game_AI_Normal { get { return Plain(32, 32, Color.Gray); } }
        internal static Bitmap Game_AI_Disable { get { return Plain(32, 32, Color.DimGray); } }
        internal static Bitmap Game_Debug_Normal { get { return Plain(32, 32, Color.Gray); } }
        internal static Bitmap Game_Debug_Disable { get { return Plain(32, 32, Color.DimGray); } }

        internal static Bitmap Rob_Blue_Virtual_NORMAL { get { return Plain(48, 48, Color.Gray); } }
        internal static Bitmap Rob_Blue_Virtual_SELECTED { get { return Plain(48, 48, Color.Gainsboro); } }
        internal static Bitmap ROb_Red_Virtual_NORMAL { get { return Plain(48, 48, Color.Gray); } }
        internal static Bitmap Rob_Red_Virtual_SELECTED { get { return Plain(48, 48, Color.Gainsboro); } }
        internal static Bitmap Rob_Blue_Real_NORMAL { get { return Plain(48, 48, Color.Gray); } }
        internal static Bitmap Rob_Blue_Real_SELECTED { get { return Plain(48, 48, Color.Gainsboro); } }
        internal static Bitmap Rob_Blue_Real_DISABLE { get { return Plain(48, 48, Color.DimGray); } }
        internal static Bitmap Rob_Red_Real_NORMAL { get { return Plain(48, 48, Color.Gray); } }
        internal static Bitmap RobRed_Real_SELECTED { get { return Plain(48, 48, Color.Gainsboro); } }
        internal static Bitmap Rob_Red_Real_DISABLE { get { return Plain(48, 48, Color.DimGray); } }

        internal static Bitmap Rescue_UI_ControlBGA { get { return Blank(211, 140); } }
        internal static Bitmap Rescue_UI_ControlBGB { get { return Blank(211, 140); } }
        internal static Bitmap Rescue_UI_ControlBG_SupT { get { return Blank(211, 140); } }
        internal static Bitmap RS_MGUI_Sensors { get { return Blank(211, 320); } }
        internal static Bitmap zoom_in_normal { get { return Plain(16, 16, Color.Gray); } }
        internal static Bitmap zoom_out_hightlight { get { return Plain(16, 16, Color.Gainsboro); } }
    }
}

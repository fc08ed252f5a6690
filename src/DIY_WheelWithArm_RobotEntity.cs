using System.Collections.Generic;
using System.Drawing;
using Microsoft.Xna.Framework;
using CS.Base.RobotDesign;

namespace CS.Rescue.Lib
{
    public class DIY_WheelWithArm_RobotEntity : DIY_WheelRobot_Entity
    {
        public enum SearchState { searching, FoundObj, UnloadingStart, UnloadingEnd }

        public class UnloadRulePos
        {
            public Vector3 Left_CS_Pos;
            public Vector3 Right_CS_Pos;
        }

        public class ColorRange
        {
            public string Name;
            public int Min1, Max1, Min2, Max2, Min3, Max3, AMin, AMax;
            public ColorRange() { }
            public ColorRange(string name, int min1, int max1, int min2, int max2, int min3, int max3)
            {
                Name = name; Min1 = min1; Max1 = max1; Min2 = min2; Max2 = max2; Min3 = min3; Max3 = max3;
            }
            public ColorRange Clone() { return (ColorRange)MemberwiseClone(); }
            public override string ToString() { return Name; }
        }

        public DIY_WheelWithArm_RobotEntity(string rdiFile, Vector3 position, Vector3 rotation) { Position = position; Rotation = rotation; }

        public int CS_Cat;
        public bool bInBlindArea;
        public Bitmap FrontCamBMP;
        public bool bShowFrontCam;
        public List<ColorRange> colors = new List<ColorRange>();
        public bool bRGBColorSpace = true;
        public bool bColorCodedImage;
        public UnloadRulePos RulePos_Unload = new UnloadRulePos();
        public SearchState RobSearchState = SearchState.searching;

        public void SetFieldOffset(Vector3 offset) { }
        public void SetAIPoseUpdate(bool enable) { }
        public void SetOpponentRob(DIY_WheelWithArm_RobotEntity opponent) { }
        public void SetUpdateInfo_ForOppoRob(bool enable) { }
        public void SetUpdateOppoSMS(bool enable) { }
        public void SetSuperObj(int num, int x, int y) { }
        public int GetTeleport() { return 0; }
        public void StartSearch() { RobSearchState = SearchState.searching; }
        public bool GetData(out int[] data) { data = new int[0]; return false; }
        public RE_Interface Get_RE_Interface() { return new RE_Interface(); }
        public string GetDebugInfo() { return ""; }
        public bool LoadAI(string file) { return false; }
        public void UnLoadAI() { }
        public string GetTeamName() { return ""; }
        public void ExeAI(int time, int n, int world) { }
        public void RGB2HSI(int r, int g, int b, ref int h, ref int s, ref int i) { }
        public void InitLookupTable() { }
        public void SaveColorRanges() { }
    }
}

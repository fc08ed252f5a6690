using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Robotics.Simulation.Physics;
using Microsoft.Xna.Framework;
using CS.Base.Doc;
using CS.Rescue.Lib;
using CS.Rescue.Map;
using RED_StateMachine;
using pm = Microsoft.Robotics.PhysicalModel;

namespace CS.Rescue
{
    public partial class RCJ_ControlForm : System.Windows.Forms.Form
    {
        /// <summary>The key that the service hands in; the form loads only when it is the form's own.</summary>
        internal string YourKey;
        /// <summary>The form's own key. None is issued, so no start can present it.</summary>
        internal readonly string MyKey = Guid.NewGuid().ToString();

        public DriveControlEvents eventsPort;

        Configuration sys_config;
        AllEntities allEntities = new AllEntities();
        List<SensorDrawingInfo> sensorCC = new List<SensorDrawingInfo>();
        List<AIGemInfo> All_AIGems = new List<AIGemInfo>();
        List<SBInfoItem> SBInfoRec = new List<SBInfoItem>();
        CompetitionLog myLog = new CompetitionLog();
        ScoreBoardForm scoreForm;
        RobotDebugInfo RobotDebugForm = new RobotDebugInfo();
        ColorDefinationForm ColorDef_Form;
        VirtualEnv _VE;

        string Map_ArchiveFile;
        string Map_RootDir;
        string Map_DesignDir;
        string Map_MapFile;
        string Map_ObstacleBMP_A;
        string Map_ObstacleBMP_B;

        // The last five poses of each robot, for the stuck check.
        Vector3[,] HisPos = new Vector3[2, 5];
        Vector3[,] HisRot = new Vector3[2, 5];
        int TimeIndexCM = 0;
        // Position-history ticks left before each robot's super object is cleared.
        int[] iPlaceSuperGem = new int[2];
        int PlaceCount_Blue = 0;
        int PlaceCount_Red = 0;
        int TeleportPosBlue = 0;
        int TeleportPosRed = 0;
        bool[] bUnloadObjectStart = new bool[] { true, true };
        int iGameEndCount = 0;
        int tick_count = 0;
        List<int> TickIntervals = new List<int>();
        DateTime lastTickTime = DateTime.Now;

        bool bLoaded = false;
        bool bCountDown = false;
        bool bControlPanel = false;
        bool bShowCSRCamera = false;
        bool bMapPanelExpanded = false;
        bool bSensorPanelExpanded = true;
        bool bFirstUpdateMapSensorPanel = true;
        Point MapPanel_Location;
        Size MapPanel_Size;
        Point SensorPanel_Location;
        Size SensorPanel_Size;
        Size RCJ_ControlFormSize;

        GameState paused_game_state = GameState.Ready;
        string AIString = "";
        Bitmap _cameraImage;

        const int SuperGemTicks = 30;
        static readonly Random random = new Random();

        public RCJ_ControlForm(string key)
        {
            YourKey = key;
            InitializeComponent();
        }

        /// <summary>
        /// Puts the field's floor, with its background picture, into the scene at the field's
        /// position.
        /// </summary>
        void Add_TreasureHuntField(FieldDesigner field)
        {
            Vector2 dim = field.field_info.Dimension;
            BoxShapeProperties floor = new BoxShapeProperties(0f,
                new pm.Pose(new pm.Vector3(0f, 0f, 0f)), new pm.Vector3(dim.X, 0.002f, dim.Y));
            SingleShapeEntity entity = new SingleShapeEntity(new BoxShape(floor),
                new pm.Vector3(field.Position.X, 0.01f, field.Position.Z));
            entity.State.Name = "Field" + field.ID;
            entity.State.Assets.DefaultTexture = field.field_info.BackGroundPic;
            entity.State.Flags = EntitySimulationModifiers.Kinematic;
            SimulationEngine.GlobalInstancePort.Insert(entity);
        }

        static int GemScore(GemType type)
        {
            switch (type)
            {
                case GemType.RedGem: return 10;
                case GemType.GreenGem: return 15;
                case GemType.BlueGem: return 20;
                case GemType.Super1Gem:
                case GemType.Super2Gem: return 90;
                default: return 180;
            }
        }

        string NewGemName(GemType type)
        {
            if (type == GemType.RedGem) return "RedGem" + gemIdxRed++;
            if (type == GemType.GreenGem) return "GreenGem" + gemIdxGreen++;
            return type + "Gem" + gemIdxBlack++;
        }

        AIGemInfo AddGem(GemType type, Vector3 position, FieldID fid)
        {
            AIGemInfo info = new AIGemInfo();
            info.type = type;
            info.OriginPos = position;
            info.score = info.OriginScore = GemScore(type);
            info.FID = fid;
            info.gem = new RE_GEM(NewGemName(type), type, position);
            SimulationEngine.GlobalInstancePort.Insert(info.gem);
            All_AIGems.Add(info);
            return info;
        }

        /// <summary>
        /// The gems that the field's design holds become entries of All_AIGems.
        /// </summary>
        void LoadGems(FieldDesigner field)
        {
            foreach (FieldObject fo in field.Gems)
                AddGem((GemType)fo.ObjID,
                    new Vector3(fo.CX + field.Position.X, 0.01f, fo.CY + field.Position.Z),
                    field.ID == 1 ? FieldID.Real : FieldID.Virtual);
        }

        /// <summary>
        /// Every gem goes back to where it started, with its score; the super gems that deposits
        /// created leave the field, and the robots are no longer told of them. With random
        /// placing, the field's gems go to free points on it.
        /// </summary>
        void ResetGems(FieldDesigner field)
        {
            iPlaceSuperGem = new int[2];
            allEntities.Virtual_Blue.SetSuperObj(0, 0, 0);
            allEntities.Virtual_Red.SetSuperObj(0, 0, 0);
            for (int i = All_AIGems.Count - 1; i >= 0; i--)
            {
                AIGemInfo info = All_AIGems[i];
                if (info.FID == FieldID.Backup)
                {
                    info.gem.SetPose(new Vector3(2000, 0, 2000));
                    All_AIGems.RemoveAt(i);
                    continue;
                }
                info.score = info.OriginScore;
                info.gem.SetPose(info.OriginPos);
            }
            if (!sys_config.bRandomPlaceGem || field == null) return;

            FieldID fid = field.ID == 1 ? FieldID.Real : FieldID.Virtual;
            List<Vector3> placed = new List<Vector3>();
            foreach (AIGemInfo info in All_AIGems)
            {
                if (info.FID != fid) continue;
                Vector3 local = field.FindNearestPoint_ForPlacing(RandomFieldPoint(field), placed);
                placed.Add(local);
                info.gem.SetPose(new Vector3(local.X + field.Position.X, 0.01f, local.Z + field.Position.Z));
            }
        }

        static Vector3 RandomFieldPoint(FieldDesigner field)
        {
            Vector2 dim = field.field_info.Dimension;
            return new Vector3((float)(random.NextDouble() - 0.5) * dim.X * 0.9f, 0f,
                (float)(random.NextDouble() - 0.5) * dim.Y * 0.9f);
        }

        /// <summary>
        /// Collected gems come back to where they started, once no virtual robot stands there.
        /// </summary>
        void GenerateGems()
        {
            foreach (AIGemInfo info in All_AIGems)
            {
                if (info.FID == FieldID.Backup) continue;
                // A collected gem lies 1600 off in X and Z (FoundTreasure); one placed at random
                // is still on its field.
                if (Vector3.Distance(info.gem.Position, info.OriginPos) < 1000) continue;
                if (Vector3.Distance(allEntities.Virtual_Blue.Position, info.OriginPos) < 0.3f) continue;
                if (Vector3.Distance(allEntities.Virtual_Red.Position, info.OriginPos) < 0.3f) continue;
                info.score = info.OriginScore;
                info.gem.SetPose(info.OriginPos);
            }
        }

        /// <summary>
        /// Places the super gem that a deposit created at a free point of the current field and
        /// tells its team's robot where it lies, until the position-history timer clears it.
        /// </summary>
        void PlaceSuperGem(GemType type)
        {
            FieldDesigner field = allEntities.CurField;
            int team = (type == GemType.Super1Gem || type == GemType.Super3Gem) ? 0 : 1;
            DIY_WheelWithArm_RobotEntity robot = team == 0 ? allEntities.Virtual_Blue : allEntities.Virtual_Red;

            Vector3 local = field.FindNearestPoint_ForPlacing(RandomFieldPoint(field), GetOppoRobotPos((RobotID)team));
            Vector3 world = new Vector3(local.X + field.Position.X, 0.01f, local.Z + field.Position.Z);
            AddGem(type, world, FieldID.Backup);

            // The robot's AI measures in centimetres from the map's bottom-left corner.
            Vector2 dim = field.field_info.Dimension;
            int x = (int)((dim.X / 2 - local.X) * 100);
            int y = (int)((local.Z + dim.Y / 2) * 100);
            robot.SetSuperObj(1, x, y);
            iPlaceSuperGem[team] = SuperGemTicks;
        }

        /// <summary>
        /// The robots' start poses in the field's design become the teams' start poses in that
        /// field.
        /// </summary>
        void InitRobotStartPosition(FieldDesigner field)
        {
            if (field == null) return;
            Vector4 blue = field.field_info.StartBlue;
            Vector4 red = field.field_info.StartRed;
            Vector3 bluePos = new Vector3(blue.X + field.Position.X, 0.022f, blue.Z + field.Position.Z);
            Vector3 redPos = new Vector3(red.X + field.Position.X, 0.022f, red.Z + field.Position.Z);
            if (field.ID == 1)
            {
                GameInfo.BlueTeam.RobA.PosInFld1 = bluePos; GameInfo.BlueTeam.RobA.RotInFld1 = new Vector3(0, blue.W, 0);
                GameInfo.RedTeam.RobA.PosInFld1 = redPos; GameInfo.RedTeam.RobA.RotInFld1 = new Vector3(0, red.W, 0);
            }
            else
            {
                GameInfo.BlueTeam.RobA.PosInFld2 = bluePos; GameInfo.BlueTeam.RobA.RotInFld2 = new Vector3(0, blue.W, 0);
                GameInfo.RedTeam.RobA.PosInFld2 = redPos; GameInfo.RedTeam.RobA.RotInFld2 = new Vector3(0, red.W, 0);
            }
        }

        DIY_WheelWithArm_RobotEntity AddCsBot(string name, GameRobot record, string rdiFile, Vector3 pos, Vector3 rot)
        {
            DIY_WheelWithArm_RobotEntity robot = new DIY_WheelWithArm_RobotEntity(
                CSF.GetFullFile(rdiFile, CSFolder.CsRescueRoot), pos, rot);
            robot.State.Name = name;
            robot.GameRobot = record;
            robot.UnLoadAI();
            robot.StartSearch();
            SimulationEngine.GlobalInstancePort.Insert(robot);
            return robot;
        }

        void AddCsBot_VirtualBlue(Vector3 pos, Vector3 rot)
        {
            allEntities.Virtual_Blue = AddCsBot("Virtual Blue", GameInfo.BlueTeam.RobA, sys_config.CsBot_RDI_File, pos, rot);
        }

        void AddCsBot_VirtualRed(Vector3 pos, Vector3 rot)
        {
            allEntities.Virtual_Red = AddCsBot("Virtual Red", GameInfo.RedTeam.RobA, sys_config.CsBot_RDI_File, pos, rot);
        }

        void AddCsBot_BNR_VirtualBlue(Vector3 pos, Vector3 rot)
        {
            allEntities.Virtual_Blue = AddCsBot("Virtual Blue", GameInfo.BlueTeam.RobA, sys_config.CsBot_BotNRoll_RDI_File, pos, rot);
        }

        void AddCsBot_BNR_VirtualRed(Vector3 pos, Vector3 rot)
        {
            allEntities.Virtual_Red = AddCsBot("Virtual Red", GameInfo.RedTeam.RobA, sys_config.CsBot_BotNRoll_RDI_File, pos, rot);
        }

        /// <summary>
        /// A real robot joins the scene unconnected, parked off every field.
        /// </summary>
        void AddRobot_Real(ref WheelBot_Real robot, string nickname)
        {
            robot = new WheelBot_Real(nickname);
            robot.Position = new Vector3(1000, 0, 1000);
            SimulationEngine.GlobalInstancePort.Insert(robot);
        }
    }
}

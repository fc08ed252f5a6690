using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Xna.Framework;
using CS.Base.Doc;
using CS.Base.RobotDesign;
using CS.Rescue.Map;
using Color = System.Drawing.Color;

namespace CS.Rescue.Lib
{
    /// <summary>
    /// The virtual rescue robot: a wheeled robot with the sensors of its design, an arm that
    /// collects gems and unloads them, a front camera and a team's AI.
    /// The AI is a native library with the interface of User/Rescue/CSR_AI/CsBotAI.h.
    /// </summary>
    public class DIY_WheelWithArm_RobotEntity : DIY_WheelRobot_Entity
    {
        public enum SearchState { searching, FoundObj, UnloadingStart, UnloadingEnd }

        /// <summary>The two colour sensors in world coordinates, where the rules probe the floor.</summary>
        public class UnloadRulePos
        {
            public Vector3 Left_CS_Pos;
            public Vector3 Right_CS_Pos;
        }

        /// <summary>
        /// A colour of the colour editor: three channel ranges (R, G, B or H, S, I, each 0..255)
        /// and an area range in cm2 for the team's image processing.
        /// </summary>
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
            public bool Contains(int c1, int c2, int c3)
            {
                return c1 >= Min1 && c1 <= Max1 && c2 >= Min2 && c2 <= Max2 && c3 >= Min3 && c3 <= Max3;
            }
            public override string ToString() { return string.IsNullOrEmpty(Name) ? "(new colour)" : Name; }
        }

        /// <summary>The colour ranges as the team folder keeps them.</summary>
        public class ColorSettings
        {
            public bool RGBColorSpace = true;
            public List<ColorRange> Ranges = new List<ColorRange>();
        }

        /// <summary>The team folder's file that keeps the colour ranges.</summary>
        public const string ColorFile = "ColorRanges.xml";
        /// <summary>Seconds the robot stands still while it unloads.</summary>
        public const float DepositSeconds = 2;
        /// <summary>Distance from the centre to each colour sensor (m); the sensors sit 45 degrees left and right.</summary>
        public const float ColorSensorDistance = 0.066f;
        /// <summary>A colour sensor sees a gem this close to it (m).</summary>
        public const float GemSeen = 0.04f;
        public const int MaxAISensors = 28;
        public const int ActionCollect = 1;
        public const int ActionDeposit = 2;

        public int CS_Cat;
        public bool bInBlindArea;
        public Bitmap FrontCamBMP;
        public bool bShowFrontCam;
        public List<ColorRange> colors = new List<ColorRange>();
        public bool bRGBColorSpace = true;
        public bool bColorCodedImage;
        public UnloadRulePos RulePos_Unload = new UnloadRulePos();
        public SearchState RobSearchState = SearchState.searching;

        readonly RE_Interface design;
        Vector3 fieldOffset;
        bool bPoseUpdate;
        DIY_WheelWithArm_RobotEntity opponent;
        bool bOppoInfo;
        bool bOppoSMS;
        int superNum, superX, superY;
        int teleport;
        int message;
        /// <summary>The game's record of what this robot carries; the form hands it in.</summary>
        internal GameRobot GameRobot;
        float depositTime;
        float frameTime;
        byte[] lookup = new byte[32768];

        public DIY_WheelWithArm_RobotEntity(string rdiFile, Vector3 position, Vector3 rotation)
        {
            design = RE_Interface.Load(rdiFile);
            LoadColorRanges();
            SetPose(position, rotation);
        }

        #region Pose and motion

        /// <summary>
        /// The world point of the map's bottom-left corner, from which the AI's coordinates are
        /// measured.
        /// </summary>
        public void SetFieldOffset(Vector3 offset) { fieldOffset = offset; }

        /// <summary>Whether the AI learns its position (the positioning system).</summary>
        public void SetAIPoseUpdate(bool enable) { bPoseUpdate = enable; }

        public void SetOpponentRob(DIY_WheelWithArm_RobotEntity opponent) { this.opponent = opponent; }

        /// <summary>Whether the AI learns the opponent's position.</summary>
        public void SetUpdateInfo_ForOppoRob(bool enable) { bOppoInfo = enable; }

        /// <summary>Whether the AI receives the opponent AI's messages.</summary>
        public void SetUpdateOppoSMS(bool enable) { bOppoSMS = enable; }

        /// <summary>Tells the AI about a super object (num 0 when there is none) in its coordinates.</summary>
        public void SetSuperObj(int num, int x, int y) { superNum = num; superX = x; superY = y; }

        /// <summary>The teleport point k that the AI asks for, or 0.</summary>
        public int GetTeleport() { return teleport; }

        public RE_Interface Get_RE_Interface() { return design; }

        protected override void OnPoseChanged()
        {
            UnloadRulePos pos = new UnloadRulePos();
            pos.Left_CS_Pos = Ahead(45, ColorSensorDistance);
            pos.Right_CS_Pos = Ahead(-45, ColorSensorDistance);
            RulePos_Unload = pos;
        }

        protected override bool CanDrive()
        {
            return RobSearchState != SearchState.UnloadingStart;
        }

        public override void Update(FrameUpdate update)
        {
            base.Update(update);
            lock (sync)
            {
                if (RobSearchState == SearchState.UnloadingStart)
                {
                    depositTime += (float)update.ElapsedTime;
                    if (depositTime >= DepositSeconds)
                    {
                        RobSearchState = SearchState.UnloadingEnd;
                    }
                }
            }
            frameTime += (float)update.ElapsedTime;
            if (bShowFrontCam && frameTime >= 0.2f)
            {
                frameTime = 0;
                FrontCamBMP = MakeFrontFrame();
            }
        }

        /// <summary>The world point at this angle from the heading (degrees, left positive) and distance (m).</summary>
        Vector3 Ahead(float angle, float distance)
        {
            double a = (Rotation.Y + angle) * Math.PI / 180;
            return Position + new Vector3((float)Math.Sin(a), 0, (float)Math.Cos(a)) * distance;
        }

        #endregion

        #region Search states

        /// <summary>The robot goes back to searching after a pick-up or an unloading.</summary>
        public void StartSearch()
        {
            lock (sync) RobSearchState = SearchState.searching;
        }

        /// <summary>
        /// Starts what the AI asked for while the robot searches: a collect makes the rules look
        /// for a gem at the colour sensors (FoundObj); a deposit holds the robot still for the
        /// deposit time (UnloadingStart, then UnloadingEnd).
        /// </summary>
        internal void ApplyOutput(AIOutput output)
        {
            lock (sync)
            {
                if (RobSearchState == SearchState.searching && output.action == ActionCollect)
                {
                    RobSearchState = SearchState.FoundObj;
                }
                else if (RobSearchState == SearchState.searching && output.action == ActionDeposit)
                {
                    depositTime = 0;
                    RobSearchState = SearchState.UnloadingStart;
                }
            }
            SetSpeed(output.wheel_left, output.wheel_right);
            teleport = IsTeleportPoint(output.teleport) ? output.teleport : 0;
            message = output.message;
        }

        int LoadedObjects()
        {
            GameRobot record = GameRobot;
            return record == null ? 0 : record.GetTotalGemNum();
        }

        /// <summary>Point k exists in the teleport tables of World2's field (entry 0 is the rules' own).</summary>
        internal static bool IsTeleportPoint(int k)
        {
            if (k <= 0) return false;
            FieldDesigner field = FieldDesigner.GetField(2);
            if (field == null) return true;
            return k < field.field_info.TeleportBlue.Count && k < field.field_info.TeleportRed.Count;
        }

        #endregion

        #region Sensors

        /// <summary>
        /// The values of the design's sensors, in the order of the sensor panel, measured from the
        /// field under the robot.
        /// </summary>
        public bool GetData(out int[] data)
        {
            List<RE_Component> sensors = design.GetSensors();
            data = new int[sensors.Count];
            List<RE_GEM> gems = NearbyGems();
            for (int i = 0; i < sensors.Count; i++)
                data[i] = Measure(sensors[i], gems);
            return true;
        }

        int Measure(RE_Component sensor, List<RE_GEM> gems)
        {
            switch (sensor.Component)
            {
                case COMPONENT_ENUM.US_Front: return Distance(0, sensor.Max);
                case COMPONENT_ENUM.US_Left: return Distance(45, sensor.Max);
                case COMPONENT_ENUM.US_Right: return Distance(-45, sensor.Max);
                case COMPONENT_ENUM.CS_Left_R: return ColorAt(RulePos_Unload.Left_CS_Pos, gems).R;
                case COMPONENT_ENUM.CS_Left_G: return ColorAt(RulePos_Unload.Left_CS_Pos, gems).G;
                case COMPONENT_ENUM.CS_Left_B: return ColorAt(RulePos_Unload.Left_CS_Pos, gems).B;
                case COMPONENT_ENUM.CS_Right_R: return ColorAt(RulePos_Unload.Right_CS_Pos, gems).R;
                case COMPONENT_ENUM.CS_Right_G: return ColorAt(RulePos_Unload.Right_CS_Pos, gems).G;
                case COMPONENT_ENUM.CS_Right_B: return ColorAt(RulePos_Unload.Right_CS_Pos, gems).B;
                case COMPONENT_ENUM.Position_X: return AIPoint(Position, bPoseUpdate && !bInBlindArea).X;
                case COMPONENT_ENUM.Position_Y: return AIPoint(Position, bPoseUpdate && !bInBlindArea).Y;
                case COMPONENT_ENUM.SuperObj_Num: return superNum;
                case COMPONENT_ENUM.Compass: return ((int)Math.Round(Rotation.Y) % 360 + 360) % 360;
                case COMPONENT_ENUM.LoadedObjects: return LoadedObjects();
                default: return 0;
            }
        }

        /// <summary>
        /// Centimetres along the beam at this angle from the heading to the first obstacle or
        /// field edge, at most max; max when the robot is on no field.
        /// </summary>
        int Distance(float angle, int max)
        {
            Vector3 pos = Position;
            FieldDesigner field = FieldDesigner.FindField(pos);
            if (field == null) return max;
            Vector2 dim = field.field_info.Dimension;
            double a = (Rotation.Y + angle) * Math.PI / 180;
            float dx = (float)Math.Sin(a) / 100, dz = (float)Math.Cos(a) / 100;
            for (int cm = 0; cm < max; cm++)
            {
                float x = pos.X + dx * cm - field.Position.X;
                float z = pos.Z + dz * cm - field.Position.Z;
                if (Math.Abs(x) >= dim.X / 2 || Math.Abs(z) >= dim.Y / 2 || field.IsObstacle(x, z)) return cm;
            }
            return max;
        }

        /// <summary>The colour seen at a world point: a gem lying there, else the field's floor, else white.</summary>
        static Color ColorAt(Vector3 point, List<RE_GEM> gems)
        {
            foreach (RE_GEM gem in gems)
                if (FlatDistance(gem.Position, point) < GemSeen) return GemColor(gem.Type);
            FieldDesigner field = FieldDesigner.FindField(point);
            if (field == null) return Color.White;
            return field.GetBackgroundColor(point.X - field.Position.X, point.Z - field.Position.Z);
        }

        static Color GemColor(GemType type)
        {
            switch (type)
            {
                case GemType.RedGem: return Color.FromArgb(230, 30, 30);
                case GemType.GreenGem: return Color.FromArgb(30, 230, 30);
                case GemType.BlueGem: return Color.FromArgb(30, 30, 230);
                case GemType.Platinum: return Color.FromArgb(229, 228, 226);
                case GemType.Silver: return Color.FromArgb(192, 192, 192);
                case GemType.Diamond: return Color.FromArgb(185, 242, 255);
                default: return Color.FromArgb(255, 215, 0);
            }
        }

        /// <summary>The gems of the scene within half a metre of the robot.</summary>
        List<RE_GEM> NearbyGems()
        {
            List<RE_GEM> gems = new List<RE_GEM>();
            foreach (VisualEntity entity in SimulationEngine.GlobalInstancePort.Entities)
            {
                RE_GEM gem = entity as RE_GEM;
                if (gem != null && FlatDistance(gem.Position, Position) < 0.5f) gems.Add(gem);
            }
            return gems;
        }

        static float FlatDistance(Vector3 a, Vector3 b)
        {
            return Vector3.Distance(new Vector3(a.X, 0, a.Z), new Vector3(b.X, 0, b.Z));
        }

        /// <summary>A world point in the AI's coordinates (cm from the map's bottom-left corner); 0, 0 when not known.</summary>
        System.Drawing.Point AIPoint(Vector3 world, bool known)
        {
            if (!known) return System.Drawing.Point.Empty;
            return new System.Drawing.Point((int)Math.Round((fieldOffset.X - world.X) * 100), (int)Math.Round((world.Z - fieldOffset.Z) * 100));
        }

        #endregion

        #region Front camera

        /// <summary>
        /// A 320x240 frame of the floor 5 to 35 cm ahead of the robot, 40 cm wide, as the field's
        /// background and the gems on it show it; colour-coded by the colour ranges when
        /// bColorCodedImage is set (black where no range matches).
        /// </summary>
        Bitmap MakeFrontFrame()
        {
            Color[] palette = { Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Cyan, Color.Magenta, Color.Orange, Color.White };
            const int w = 80, h = 60;
            Vector3 pos = Position;
            double yaw = Rotation.Y * Math.PI / 180;
            Vector3 forward = new Vector3((float)Math.Sin(yaw), 0, (float)Math.Cos(yaw));
            Vector3 right = new Vector3(-(float)Math.Cos(yaw), 0, (float)Math.Sin(yaw));
            List<RE_GEM> gems = NearbyGems();
            byte[] table = lookup;

            using (Bitmap small = new Bitmap(w, h))
            {
                for (int v = 0; v < h; v++)
                {
                    for (int u = 0; u < w; u++)
                    {
                        float side = ((u + 0.5f) / w - 0.5f) * 0.4f;
                        float ahead = 0.05f + (1 - (v + 0.5f) / h) * 0.3f;
                        Color c = ColorAt(pos + forward * ahead + right * side, gems);
                        if (bColorCodedImage)
                        {
                            int code = table[(c.R >> 3) << 10 | (c.G >> 3) << 5 | (c.B >> 3)];
                            c = code == 0 ? Color.Black : palette[(code - 1) % palette.Length];
                        }
                        small.SetPixel(u, v, c);
                    }
                }
                Bitmap frame = new Bitmap(320, 240);
                using (Graphics g = Graphics.FromImage(frame))
                {
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    g.DrawImage(small, new Rectangle(0, 0, 320, 240));
                }
                return frame;
            }
        }

        #endregion

        #region Colour ranges

        /// <summary>H, S and I of a colour, each scaled to 0..255 (H from 0..360 degrees).</summary>
        public void RGB2HSI(int r, int g, int b, ref int h, ref int s, ref int i)
        {
            int min = Math.Min(r, Math.Min(g, b));
            double intensity = (r + g + b) / 3.0;
            double hue = 0;
            double den = Math.Sqrt((r - g) * (r - g) + (r - b) * (g - b));
            if (den > 0)
            {
                double cos = ((r - g) + (r - b)) / 2.0 / den;
                hue = Math.Acos(Math.Max(-1, Math.Min(1, cos))) * 180 / Math.PI;
                if (b > g) hue = 360 - hue;
            }
            h = (int)(hue * 255 / 360);
            s = intensity == 0 ? 0 : (int)((1 - min / intensity) * 255);
            i = (int)intensity;
        }

        /// <summary>
        /// Rebuilds the table that gives, for each colour (5 bits a channel), the first colour range
        /// holding it (1-based), in the robot's colour space.
        /// </summary>
        public void InitLookupTable()
        {
            byte[] table = new byte[32768];
            List<ColorRange> ranges = new List<ColorRange>(colors);
            for (int index = 0; index < table.Length; index++)
            {
                int r = (index >> 10) << 3 | 4, g = ((index >> 5) & 31) << 3 | 4, b = (index & 31) << 3 | 4;
                int c1 = r, c2 = g, c3 = b;
                if (!bRGBColorSpace) RGB2HSI(r, g, b, ref c1, ref c2, ref c3);
                for (int k = 0; k < ranges.Count && k < 255; k++)
                {
                    if (ranges[k].Contains(c1, c2, c3)) { table[index] = (byte)(k + 1); break; }
                }
            }
            lookup = table;
        }

        /// <summary>Keeps the colour ranges in the team folder; every robot made later reads them.</summary>
        public void SaveColorRanges()
        {
            ColorSettings settings = new ColorSettings();
            settings.RGBColorSpace = bRGBColorSpace;
            settings.Ranges = colors;
            ObjectXMLSerializer<ColorSettings>.Save(settings, CSF.GetFullFile(ColorFile, CSFolder.Team));
        }

        void LoadColorRanges()
        {
            string file = CSF.GetFullFile(ColorFile, CSFolder.Team);
            if (File.Exists(file))
            {
                try
                {
                    ColorSettings settings = ObjectXMLSerializer<ColorSettings>.Load(file);
                    bRGBColorSpace = settings.RGBColorSpace;
                    colors = settings.Ranges;
                }
                catch (InvalidOperationException)
                {
                }
            }
            InitLookupTable();
        }

        #endregion

        #region AI

        [StructLayout(LayoutKind.Sequential)]
        internal struct AIInput
        {
            public int sensor_count;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxAISensors)]
            public int[] sensors;
            public int time, world, pos_x, pos_y, loaded_objects, super_num, super_x, super_y, oppo_x, oppo_y, oppo_message;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct AIOutput
        {
            public int wheel_left, wheel_right, action, teleport, message;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate IntPtr TextFunction();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void StepFunction([In] ref AIInput input, ref AIOutput output);

        [DllImport("libdl.so.2")]
        static extern IntPtr dlopen(string file, int mode);

        [DllImport("libdl.so.2")]
        static extern IntPtr dlsym(IntPtr handle, string name);

        [DllImport("libdl.so.2")]
        static extern int dlclose(IntPtr handle);

        const int RTLD_NOW = 2;

        IntPtr aiHandle = IntPtr.Zero;
        TextFunction aiTeamName;
        TextFunction aiDebugInfo;
        StepFunction aiStep;

        /// <summary>
        /// Loads a team's AI library. False when the file is missing, is not a library of this
        /// system or lacks one of the interface's functions. The robot loads its own copy, so
        /// two robots running the same file keep their static variables apart.
        /// </summary>
        public bool LoadAI(string file)
        {
            UnLoadAI();
            if (string.IsNullOrEmpty(file)) return false;
            string path = CSF.NativePath(file);
            if (!File.Exists(path)) return false;

            string copy = Path.Combine(Path.GetTempPath(), "csr-ai-" + Guid.NewGuid().ToString("N") + Path.GetExtension(path));
            File.Copy(path, copy);
            IntPtr handle;
            try
            {
                handle = dlopen(copy, RTLD_NOW);
            }
            catch (DllNotFoundException)
            {
                handle = IntPtr.Zero;
            }
            finally
            {
                File.Delete(copy);
            }
            if (handle == IntPtr.Zero) return false;

            IntPtr teamName = dlsym(handle, "CsBot_TeamName");
            IntPtr debugInfo = dlsym(handle, "CsBot_DebugInfo");
            IntPtr step = dlsym(handle, "CsBot_Step");
            if (teamName == IntPtr.Zero || debugInfo == IntPtr.Zero || step == IntPtr.Zero)
            {
                dlclose(handle);
                return false;
            }

            aiHandle = handle;
            aiTeamName = (TextFunction)Marshal.GetDelegateForFunctionPointer(teamName, typeof(TextFunction));
            aiDebugInfo = (TextFunction)Marshal.GetDelegateForFunctionPointer(debugInfo, typeof(TextFunction));
            aiStep = (StepFunction)Marshal.GetDelegateForFunctionPointer(step, typeof(StepFunction));
            return true;
        }

        /// <summary>Unloads the AI; the robot stops.</summary>
        public void UnLoadAI()
        {
            aiStep = null;
            aiTeamName = null;
            aiDebugInfo = null;
            if (aiHandle != IntPtr.Zero) dlclose(aiHandle);
            aiHandle = IntPtr.Zero;
            teleport = 0;
            message = 0;
            SetSpeed(0, 0);
        }

        public string GetTeamName()
        {
            return aiTeamName == null ? "" : Marshal.PtrToStringAnsi(aiTeamName());
        }

        public string GetDebugInfo()
        {
            return aiDebugInfo == null ? "" : Marshal.PtrToStringAnsi(aiDebugInfo());
        }

        /// <summary>
        /// Runs one step of the AI: it reads the sensors, the game time (s), the world (0 World1,
        /// 1 World2) and what the game tells the robot, and its wheel speeds and action take effect.
        /// The rules always pass 0 for n, which the virtual robot does not use.
        /// </summary>
        public void ExeAI(int time, int n, int world)
        {
            if (aiStep == null) return;

            int[] data;
            GetData(out data);
            AIInput input = new AIInput();
            input.sensors = new int[MaxAISensors];
            input.sensor_count = Math.Min(data.Length, MaxAISensors);
            Array.Copy(data, input.sensors, input.sensor_count);
            input.time = time;
            input.world = world;
            System.Drawing.Point pos = AIPoint(Position, bPoseUpdate && !bInBlindArea);
            input.pos_x = pos.X;
            input.pos_y = pos.Y;
            input.loaded_objects = LoadedObjects();
            input.super_num = superNum;
            input.super_x = superX;
            input.super_y = superY;
            DIY_WheelWithArm_RobotEntity oppo = opponent;
            if (oppo != null && bOppoInfo)
            {
                FieldDesigner field = FieldDesigner.FindField(Position);
                System.Drawing.Point oppoPos = AIPoint(oppo.Position, field != null && field == FieldDesigner.FindField(oppo.Position));
                input.oppo_x = oppoPos.X;
                input.oppo_y = oppoPos.Y;
            }
            if (oppo != null && bOppoSMS) input.oppo_message = oppo.message;

            AIOutput output = new AIOutput();
            aiStep(ref input, ref output);
            ApplyOutput(output);
        }

        #endregion
    }
}

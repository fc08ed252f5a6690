/*
 * Holds the shared game model for a robot rescue simulation, joystick polling, the editable
 * environment and field settings, and the DSS service that hosts them. The static GameInfo keeps
 * the game state, the timing and two GameTeam objects, each with one GameRobot. Each robot's list
 * of carried gems feeds GetTotalGemScore and the super-gem check in GetSuperGem. GameControllers
 * must be filled by SearchGameSticks before Update polls each stick into its ButtonInfo. At start
 * the service sets the camera, inserts sky, lights and ground into the simulation engine, and
 * listens for shutdown on an events port; it then builds the control form on the WinForms thread
 * and hands it that same port.
 */
using System;

namespace CS.Rescue
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Xml.Serialization;
    using Microsoft.Ccr.Core;
    using Microsoft.Dss.Core.Attributes;
    using Vector3 = Microsoft.Xna.Framework.Vector3;

    public partial class RCJ_ControlForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// These are static, so the gem counters, the controller set and the command counters are
        /// shared by every instance of the form rather than held per window.
        /// </summary>
        static int gemIdxRed = 0;
        static int gemIdxGreen = 0;
        static int gemIdxBlack = 0;
        static GameControllers game_controlers = new GameControllers();
        /// <summary>
        /// Fixed at five counters, so only indexes 0 to 4 are valid.
        /// </summary>
        static int[] Command_Count = new int[5];

        /// <summary>
        /// Entries stay in the order they were added, and nothing in this class trims the list.
        /// </summary>
        public class CompetitionLog
        {
            public System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();
        }

        /// <summary>
        /// Until the caller sets them, OriginPos is (1000, 1, 1000), OriginScore is 0 and FID is
        /// Backup. score and type have no initialiser, so they start at 0 and at the enum's zero
        /// value.
        /// </summary>
        public class AIGemInfo
        {
            public CS.Rescue.Lib.RE_GEM gem;
            public Vector3 OriginPos = new Vector3(1000, 1, 1000);
            public int OriginScore = 0;
            public int score;

            public CS.Rescue.Lib.GemType type;
            public FieldID FID = FieldID.Backup;
        }

        /// <summary>
        /// Display settings for one sensor: an image with its position, a label position, and a
        /// Value with its Min and Max bounds drawn as one of two bar types. Fill colour and text
        /// brush both default to white.
        /// </summary>
        class SensorDrawingInfo
        {
            public bool Enable = true;

            public Image Img;
            public Point ImgPos;
            public Point labelPos;

            public string SensorName;
            public int Min;
            public int Max;
            public int Value;
            public SensorDrawingType DrawType;

            public Point BarPos;
            public Color FillColor = Color.White;
            public Brush TextBrush = Brushes.White;

            public bool bSteadyColor = false;
        }

        /// <summary>
        /// Pairs a robot with a line of text; because this is a struct, each copy carries its own
        /// robID and ShowInfo.
        /// </summary>
        public struct SBInfoItem
        {
            public RobotID robID;
            public string ShowInfo;

            public SBInfoItem(RobotID rID, string sw_info)
            {
                robID = rID;
                ShowInfo = sw_info;
            }
        }

        /// <summary>
        /// The explicit values run from 0 to 2, so Backup is also what an unset FieldID field
        /// holds.
        /// </summary>
        public enum FieldID
        {
            Backup = 0,
            Real = 1,
            Virtual = 2,
        }

        enum SensorDrawingType
        {
            ProgressBar = 0,
            ColorBar = 1,
        }

        enum TeamID
        {
            BlueTeam = 0,
            RedTeam = 1,
        }
    }

    /// <summary>
    /// One carried-gem record. score is the amount GetTotalGemScore adds up. reward is filled only
    /// by the World1 branch of GetSuperGem, and nothing in this class sums it.
    /// </summary>
    struct LoadGem
    {
        public Lib.GemType type;
        public int score;
        public int reward;

        public LoadGem(Lib.GemType Gemtype, int LoadScore, int Reward)
        {
            type = Gemtype; score = LoadScore; reward = Reward;
        }
    }

    /// <summary>
    /// Per-robot game state: the carried gems, penalty and teleport timing, status flags and two
    /// stored position and rotation pairs. Init prepares the robot for a full game, while
    /// InitForVirtualGame resets a smaller set of fields.
    /// </summary>
    class GameRobot
    {
        /// <summary>
        /// LoadOneGem appends gems here in pickup order; ClearOnBotGems, Init and
        /// InitForVirtualGame empty the list.
        /// </summary>
        System.Collections.Generic.List<LoadGem> OnBotGems = new System.Collections.Generic.List<LoadGem>();

        public int PenaltyTime = 0;
        public bool bInGame = false;
        public bool bTeleported = false;
        public bool bInSwampland = false;
        public Vector3 PosInFld1 = new Vector3(0, 0, 0);
        public Vector3 RotInFld1 = new Vector3(0, 0, 0);
        public Vector3 PosInFld2 = new Vector3(0, 0, 0);
        public Vector3 RotInFld2 = new Vector3(0, 0, 0);

        public string AIFile = string.Empty;
        public string ImageProcessFile = string.Empty;

        public TimeSpan TeleportTime = new TimeSpan(0);

        /// <summary>
        /// Set once when the robot object is created; no method in this class updates it.
        /// </summary>
        public System.DateTime LastReplace_Time = System.DateTime.Now;

        /// <summary>
        /// Reports which super gem, if any, the carried gems qualify for; it does not remove any
        /// gems from the list. A returned type of -1 means no super gem, and GemSeq is always empty
        /// in that case.
        /// </summary>
        public LoadGem GetSuperGem(RobotID robID, out string GemSeq)
        {
            GemSeq = "";
            // Eight counters, indexed by the numeric value of each carried gem's type.
            int[] Count = new int[8];
            for (int i = 0; i < Count.Length; i++) Count[i] = 0;

            foreach (var gem in OnBotGems)
            {
                Count[(int)gem.type]++;
            }

            // setCount ends up as the number of complete red-green-blue sets on board, capped at
            // 2. For example, red 2, green 1 and blue 2 gives 1; two of each or more gives 2.
            int setCount = 2;
            if (setCount > Count[(int)Lib.GemType.BlueGem]) setCount = Count[(int)Lib.GemType.BlueGem];
            if (setCount > Count[(int)Lib.GemType.RedGem]) setCount = Count[(int)Lib.GemType.RedGem];
            if (setCount > Count[(int)Lib.GemType.GreenGem]) setCount = Count[(int)Lib.GemType.GreenGem];

            // In World1 the bonus is returned in reward with score 0; in every other state it is
            // returned in score with reward 0.
            if (GameInfo.game_state == GameState.World1)
            {
                GemSeq = "RGB";
                // Example: Blue1 carrying one red, one green and one blue gives setCount 1, so it
                // gets Super1Gem with reward 90. A robot that is neither Blue1 nor Red1 with
                // setCount 1 falls into the RRGGBB branch and gets type -1.
                if (setCount == 1 && robID == RobotID.Blue1) return new LoadGem(Lib.GemType.Super1Gem, 0, 90);
                else if (setCount == 1 && robID == RobotID.Red1) return new LoadGem(Lib.GemType.Super2Gem, 0, 90);
                else
                {
                    // This branch is reached with setCount 0 or 2, or with setCount 1 for another
                    // robot. GemSeq is set before the check and cleared again if nothing matches.
                    GemSeq = "RRGGBB";
                    if (setCount == 2 && robID == RobotID.Blue1) return new LoadGem(Lib.GemType.Super3Gem, 0, 180);
                    else if (setCount == 2 && robID == RobotID.Red1) return new LoadGem(Lib.GemType.Super4Gem, 0, 180);
                    else
                    {
                        GemSeq = "";
                        return new LoadGem((Lib.GemType)(-1), 0, 0);
                    }
                }
            }

            // Outside World1, no complete set returns type -1 and leaves GemSeq at its initial
            // empty value.
            if (setCount == 0) return new LoadGem((Lib.GemType)(-1), 0, 0);
            // Here any robot other than Blue1 gets Super4Gem, whereas in the setCount 1 case below
            // only Blue1 and Red1 match. Example: Red1 carrying two of each colour gets Super4Gem
            // with score 180.
            if (setCount == 2)
            {
                GemSeq = "RRGGBB";
                if (robID == RobotID.Blue1) return new LoadGem(Lib.GemType.Super3Gem, 180, 0);
                else return new LoadGem(Lib.GemType.Super4Gem, 180, 0);
            }

            // Only setCount 1 reaches this point, and on this path GemSeq stays empty even though
            // a gem is returned.
            if (robID == RobotID.Blue1) {
                return new LoadGem(Lib.GemType.Super1Gem, 90, 0);            
            }
            else if (robID == RobotID.Red1)
            {
                return new LoadGem(Lib.GemType.Super2Gem, 90, 0);                            
            }

            // A robot other than Blue1 or Red1 holding one set gets no super gem.
            GemSeq = "";
            return new LoadGem((Lib.GemType)(-1), 0, 0);
        }

        /// <summary>
        /// Appends the gem with reward 0, so a gem loaded this way counts only through its score.
        /// </summary>
        public void LoadOneGem(int score, Lib.GemType type)
        {
            OnBotGems.Add(new LoadGem(type, score, 0));
        }

        public void ClearOnBotGems()
        {
            OnBotGems.Clear();
        }

        /// <summary>
        /// Adds up the score field of each carried gem; reward values are left out, and an empty
        /// list gives 0.
        /// </summary>
        public int GetTotalGemScore()
        {
            int Sum = 0;
            foreach (var gem in OnBotGems)
                Sum = Sum + gem.score;
            return Sum;
        }

        public int GetTotalGemNum()
        {
            return OnBotGems.Count;
        }

        /// <summary>
        /// The index is checked at both ends, so any out-of-range idx returns type -1 instead of
        /// throwing.
        /// </summary>
        public CS.Rescue.Lib.GemType GetGemType(int idx)
        {
            if (idx < OnBotGems.Count && idx >= 0)
                return OnBotGems[idx].type;
            else
                return (CS.Rescue.Lib.GemType)(-1);
        }

        /// <summary>
        /// Clears the carried gems, the penalty, the last found gem name and the unloading flag.
        /// Unlike Init, it leaves TeleportTime, bTeleported and bInGame as they were.
        /// </summary>
        public void InitForVirtualGame()
        {
            OnBotGems.Clear();
            PenaltyTime = 0;
            PreFoundGemName = "";
            bUnloadingGem = false;
        }

        /// <summary>
        /// Full reset for a new game; it also marks the robot as in the game.
        /// </summary>
        public void Init()
        {
            OnBotGems.Clear();
            PenaltyTime = 0;
            TeleportTime = new TimeSpan(0);
            bTeleported = false;
            bInGame = true;
            PreFoundGemName = "";
            bUnloadingGem = false;
        }

        public bool bUnloadingGem = false;

        public string PreFoundGemName = "";
    }


    /// <summary>
    /// A team has one robot, RobA; Init resets that robot together with the team's own flag and
    /// score.
    /// </summary>
    class GameTeam
    {
        public GameRobot RobA = new GameRobot();

        public int Score;
        public string Name = "ZalleRa Team";

        public bool bQuit = false;

        public void Init()
        {
            RobA.Init();
            
            bQuit = false;
            // Each team starts a game with 100 points, not 0.
            Score = 100;
        }
    }


    /// <summary>
    /// Static game state shared by every class in the assembly, so nothing needs to pass references
    /// around.
    /// </summary>
    static class GameInfo {

        public static GameWorld World;

        public static bool bCoSpaceGame = false;
        public static GameTeam BlueTeam = new GameTeam();
        public static GameTeam RedTeam = new GameTeam();
        public static int MaxGemNum_FieldA = 24;
        public static int MaxGemNum_FieldB = 48;

        /// <summary>
        /// Starts at Ready; GetSuperGem reads it to decide whether the World1 rules apply.
        /// </summary>
        public static GameState game_state = GameState.Ready;
        public static TimeSpan elapse_time = new TimeSpan();
        public static DateTime GameStart_time = DateTime.Now;

        public static int CompetitionDuration_CS = 5; // 5 Min.
        public static int CompetitionDuration_CS_Diff = 2; // 2 Min.
        public static int CompetitionDuration_VR = 3; // 3 Min.

        /// <summary>
        /// Call this before a game. It sets the state back to Ready, restarts the clock and sets
        /// elapse_time to about zero. It then resets both teams, which resets both robots and sets
        /// each score to 100.
        /// </summary>
        public static void InitGameInfo()
        {
            game_state = GameState.Ready;
            GameStart_time = DateTime.Now;
            elapse_time = DateTime.Now - DateTime.Now;
            BlueTeam.Init();
            RedTeam.Init();
        }
    }


    /// <summary>
    /// The last polled snapshot of one joystick: twelve button states, six axis readings, the
    /// change flags written by GameControllers.Update, and the ID assigned by SearchGameSticks.
    /// </summary>
    public class ButtonInfo
    {
        public bool[] bButtons = new bool[12];

        public int x;
        public int y;
        public int z;
        public int rx;
        public int ry;
        public int rz;

        /// <summary>
        /// bButtonChanged is true when any button is down in the latest poll. bAxsChanged is true
        /// when any axis differs from the previous poll, and bChanged is true when either one
        /// holds.
        /// </summary>
        public bool bButtonChanged;
        public bool bAxsChanged;
        public bool bChanged;

        public int ID;
    }

    /// <summary>
    /// Keeps one entry per found joystick. SearchGameSticks fills the list, Update refreshes each
    /// entry's ButtonInfo, and Dispose releases the devices.
    /// </summary>
    class GameControllers : IDisposable       
    {
        public class GameStickInfo
        {
            /// <summary>
            /// Pairs a DirectInput device, gsd, with the ButtonInfo, gss, that Update writes its
            /// readings into.
            /// </summary>
            public Microsoft.Robotics.Input.Device gsd;
            public ButtonInfo gss;
        }
        public System.Collections.Generic.List<GameStickInfo> gsic = new System.Collections.Generic.List<GameStickInfo>();

        /// <summary>
        /// Polls each listed device once per call. Any exception other than a failed GetState ends
        /// the whole pass silently, so the devices not yet reached keep their previous values.
        /// </summary>
        public void Update()
        {
            try
            {
                if (gsic != null)
                {
                    foreach (var gsi in gsic)
                    {
                        // The state is read fresh on every call, so the change flags below
                        // describe this poll only.
                        // A device that fails to report has nothing new this poll, and the
                        // devices after it are still read.
                        Microsoft.Robotics.Input.JoystickState state;
                        try { state = gsi.gsd.GetState(); }
                        catch { gsi.gss.bChanged = false; continue; }
                        gsi.gss.bButtonChanged = false;
                        gsi.gss.bAxsChanged = false;

                        // bButtons has 12 slots; buttons past them are not read.
                        for (int bi = 0; bi < state.Buttons.Length && bi < gsi.gss.bButtons.Length; bi++)
                        {
                            gsi.gss.bButtons[bi] = state.Buttons[bi];
                            if (state.Buttons[bi])
                            {
                                state.Buttons[bi] = true;
                            }

                            // Becomes true as soon as any button in range is down. A button
                            // released since the last poll does not set it.
                            gsi.gss.bButtonChanged = gsi.gss.bButtonChanged || gsi.gss.bButtons[bi];
                        }

                        // An axis is copied only when it differs from the stored value, and any
                        // difference sets bAxsChanged. Example: x stored as 0 with a reading of
                        // 512 gives x 512 and bAxsChanged true; a following identical reading
                        // leaves bAxsChanged false.
                        if (state.X != gsi.gss.x) { gsi.gss.x = state.X; gsi.gss.bAxsChanged = true; }
                        if (state.Y != gsi.gss.y) { gsi.gss.y = state.Y; gsi.gss.bAxsChanged = true; }
                        if (state.Z != gsi.gss.z) { gsi.gss.z = state.Z; gsi.gss.bAxsChanged = true; }
                        if (state.Rx != gsi.gss.rx) { gsi.gss.rx = state.Rx; gsi.gss.bAxsChanged = true; }
                        if (state.Ry != gsi.gss.ry) { gsi.gss.ry = state.Ry; gsi.gss.bAxsChanged = true; }
                        if (state.Rz != gsi.gss.rz) { gsi.gss.rz = state.Rz; gsi.gss.bAxsChanged = true; }

                        if (gsi.gss.bAxsChanged || gsi.gss.bButtonChanged) gsi.gss.bChanged = true;
                        else gsi.gss.bChanged = false;
                    }

                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Rebuilds the device list from scratch. Dispose runs first to release and remove the
        /// earlier devices, so a repeated search does not duplicate them.
        /// </summary>
        public void SearchGameSticks()
        {
            // A failure during enumeration is swallowed, which leaves whatever devices were
            // already added in the list.
            try
            {
                Dispose();

                int DeviceCount = 0;
                // Only the DirectInput object is disposed at the end of this block; the Device
                // objects kept in gsic are released later by Dispose.
                using (var mDInput = new Microsoft.Robotics.Input.DirectInput())
                {
                    foreach (Microsoft.Robotics.Input.Device d in mDInput.Devices)
                    {
                        // Devices with exactly this product name are skipped and receive no ID.
                        if (d.ProductName.Equals("Bluetooth HID Joystick"))
                        {

                        }
                        else
                        {
                            var gsi = new GameStickInfo();
                            gsi.gsd = d;
                            gsi.gss = new ButtonInfo();
                            // IDs count only the devices that are kept, so they run 0, 1, 2 with
                            // no gaps even when a device is skipped.
                            gsi.gss.ID = DeviceCount;
                            gsic.Add(gsi);
                            DeviceCount++;
                        }
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Disposes each device and empties the list. The GameControllers object itself stays
        /// usable, and a later SearchGameSticks fills it again.
        /// </summary>
        public void Dispose()
        {
            if (gsic != null)
            {
                foreach (var item in gsic)
                {
                    item.gsd.Dispose();
                }
                gsic.Clear();
            }
        }
    }


    /// <summary>
    /// OmMyShutDown
    /// </summary>
    public class OmMyShutDown
    {
    }

    /// <summary>
    /// A class which gather all the events for the drive service.
    /// It can be imported by other services to facilitate event exchange between drive service and other services
    /// </summary>
    public class DriveControlEvents :
        PortSet<OmMyShutDown, Exception>
    {
        public DriveControlEvents()
        {
        }
    }


    #region Environment Configuration

    /// <summary>
    /// Six floats for position and rotation, shown in a property grid under the Basic category. The
    /// public parameterless constructor, which gives all zeros, is what XmlSerializer needs to
    /// rebuild the object.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.GenericObjectEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class MyVector6
    {
        float _X;
        float _Y;
        float _Z;
        float _rX;
        float _rY;
        float _rZ;

        public MyVector6(float x, float y, float z, float rx, float ry, float rz)
        {
            _X = x; _Y = y; _Z = z; _rX = rx; _rY = ry; _rZ = rz;
        }

        public MyVector6()
        {
            _X = 0; _Y = 0; _Z = 0; _rX = 0; _rY = 0; _rZ = 0;
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The X value of position")]
        public float X
        {
            get { return _X; }
            set { _X = value; }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The Y value of position")]
        public float Y
        {
            get { return _Y; }
            set { _Y = value; }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The Z value of position")]
        public float Z
        {
            get { return _Z; }
            set { _Z = value; }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The rotation X value of position")]
        public float rX
        {
            get { return _rX; }
            set { _rX = value; }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The rotation Y value of position")]
        public float rY
        {
            get { return _rY; }
            set { _rY = value; }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The rotation Z value of position")]
        public float rZ
        {
            get { return _rZ; }
            set { _rZ = value; }
        }

        /// <summary>
        /// Example: X 1, Y 2, Z 3 with zero rotations gives (X:1,Y:2,Z:3,rX:0,rY:0,rZ:0).
        /// </summary>
        public override string ToString()
        {
            return  "(X:" + X + ",Y:" + Y + ",Z:" + Z + ",rX:" + rX + ",rY:" + rY + ",rZ:" + rZ +")";
        }
    }

    /// <summary>
    /// One environment object: its model file, its pose, a transparency flag, and an ID that is a
    /// fresh Guid for each new instance unless one is assigned.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.GenericObjectEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class EnvObjPara : ICloneable
    {
        string _ObjFile;
        MyVector6 _Pose = new MyVector6();
        bool _bTransparent = false;
        Guid _MyID = Guid.NewGuid();

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The 3d obj file of the track")]
        [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.Physics.MeshOpenFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ObjFile
        {
            get { return _ObjFile; }
            // Stores the result of CSF.GetShortFile for the given path and the rescue root folder,
            // not the path exactly as passed.
            set { _ObjFile =  CS.Base.Doc.CSF.GetShortFile(value, CS.Base.Doc.CSFolder.CsRescueRoot); }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("Starting Position of Blue Robot")]    
        public MyVector6 Pose
        {
            get { return _Pose; }
            set { _Pose = value; }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("Transparent")]
        public bool bTransparent
        {
            get { return _bTransparent; }
            set { _bTransparent = value; }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("Object ID")]
        public Guid MyID
        {
            get { return _MyID; }
            set { _MyID = value; }
        }


        /// <summary>
        /// Deep copy: the pose is rebuilt field by field, so editing the clone's Pose leaves the
        /// source untouched.
        /// </summary>
        public object Clone()
        {
            EnvObjPara tmp = new EnvObjPara();
            // This goes through the ObjFile setter, so the already stored name passes through
            // GetShortFile a second time.
            tmp.ObjFile = _ObjFile;
            tmp.Pose = new MyVector6(_Pose.X, _Pose.Y, _Pose.Z, _Pose.rX, _Pose.rY, _Pose.rZ);
            tmp.bTransparent = _bTransparent;
            // The fresh Guid of the new instance is overwritten here, so the clone keeps the same
            // MyID as its source.
            tmp.MyID = _MyID;
            return tmp;
        }

        public override string ToString()
        {
            return _ObjFile;
        }
    }



    /// <summary>
    /// A list of environment objects, serialised as an EnvObjParas element that holds one
    /// EnvObjPara element per object.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.GenericObjectEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class EnvCFG
    {
        List<EnvObjPara> _Objects = new List<EnvObjPara>();

        [DataMember]
        [XmlArray(ElementName = "EnvObjParas")]
        [XmlArrayItem(ElementName = "EnvObjPara", Type = typeof(EnvObjPara))]
        public List<EnvObjPara> Objects
        {
            get { return _Objects; }
            set { _Objects = value; }
        }

        /// <summary>
        /// Builds a new list and clones each entry through EnvObjPara.Clone. The copy therefore
        /// shares no EnvObjPara or MyVector6 with the source, though every MyID is kept.
        /// </summary>
        public object Clone()
        {
            EnvCFG tmp = new EnvCFG();
            foreach (var item in _Objects) tmp.Objects.Add((EnvObjPara)item.Clone());
            return tmp;
        }
    }


    /// <summary>
    /// The file names that make up a field, each passed through GetShortFile on assignment, plus
    /// the field's environment objects. The objects serialise as an EnvObjs element with one EnvObj
    /// item each.
    /// </summary>
    public class FieldConfig
    {
        string _FieldDesignFile;
        string _BackgroudFile;
        string _ObjectBoxFile;
        string _TrapFile;
        string _SpecialZoneFile;
        string _SwamplandFile;

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The Field Design File")]
        [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.Physics.MeshOpenFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FieldDesignFile
        {
            get { return _FieldDesignFile; }
            set { _FieldDesignFile = CS.Base.Doc.CSF.GetShortFile(value, CS.Base.Doc.CSFolder.CsRescueRoot); }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The Field Background File")]
        [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.Physics.MeshOpenFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string BackgroudFile
        {
            get { return _BackgroudFile; }
            set { _BackgroudFile = CS.Base.Doc.CSF.GetShortFile(value, CS.Base.Doc.CSFolder.CsRescueRoot); }
        }

        [System.ComponentModel.Category("Basic"),
       System.ComponentModel.Description("The Object Box Design File")]
        [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.Physics.MeshOpenFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ObjectBoxFile
        {
            get { return _ObjectBoxFile; }
            set { _ObjectBoxFile = CS.Base.Doc.CSF.GetShortFile(value, CS.Base.Doc.CSFolder.CsRescueRoot); }
        }


        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The Trap Design File")]
        [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.Physics.MeshOpenFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string TrapFile
        {
            get { return _TrapFile; }
            set { _TrapFile = CS.Base.Doc.CSF.GetShortFile(value, CS.Base.Doc.CSFolder.CsRescueRoot); }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The Special Zone Design File")]
        [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.Physics.MeshOpenFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SpecialZoneFile
        {
            get { return _SpecialZoneFile; }
            set { _SpecialZoneFile = CS.Base.Doc.CSF.GetShortFile(value, CS.Base.Doc.CSFolder.CsRescueRoot); }
        }

        [System.ComponentModel.Category("Basic"),
        System.ComponentModel.Description("The Swampland Design File")]
        [System.ComponentModel.Editor(typeof(Microsoft.Robotics.Simulation.Physics.MeshOpenFileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string  SwamplandFile
        {
            get { return _SwamplandFile; }
            set { _SwamplandFile = CS.Base.Doc.CSF.GetShortFile(value, CS.Base.Doc.CSFolder.CsRescueRoot); }
        }

        List<EnvObjPara> _EnvObjs = new List<EnvObjPara>();
        [XmlArray(ElementName = "EnvObjs")]
        [XmlArrayItem(ElementName = "EnvObj", Type = typeof(EnvObjPara))]
        public List<EnvObjPara> EnvObjs
        {
            get
            {   return _EnvObjs;   }
            set
            {   _EnvObjs = value;   }
        }

        /// <summary>
        /// A file dialog editor limited to png, bmp and jpg files. The base setup runs first, and
        /// the dialog then requires an existing file and allows only one pick.
        /// </summary>
        internal class PictureFileNameEditor : System.Windows.Forms.Design.FileNameEditor
        {
            protected override void InitializeDialog(System.Windows.Forms.OpenFileDialog openFileDialog)
            {
                base.InitializeDialog(openFileDialog);

                // Override some default settings
                openFileDialog.Filter = "Picture File(*.png,*.bmp,*.jpg)|*.png;*.bmp;*.jpg;";
                openFileDialog.Title = "Open";
                openFileDialog.CheckFileExists = true;
                openFileDialog.Multiselect = false;
                openFileDialog.RestoreDirectory = true;
            }
        }

        /// <summary>
        /// The same dialog setup as PictureFileNameEditor, but the filter allows only fd and fdd
        /// files.
        /// </summary>
        internal class FieldDesignFileNameEditor : System.Windows.Forms.Design.FileNameEditor
        {
            protected override void InitializeDialog(System.Windows.Forms.OpenFileDialog openFileDialog)
            {
                base.InitializeDialog(openFileDialog);

                // Override some default settings
                openFileDialog.Filter = "Field Design File|*.fd;*.fdd;";
                openFileDialog.Title = "Open";
                openFileDialog.CheckFileExists = true;
                openFileDialog.Multiselect = false;
                openFileDialog.RestoreDirectory = true;
            }
        }
    }

    public class FieldFile
    {
        public string Password;
        public string FileFullName;
        public string FileName;
        public string DisplayName;
        public RED_StateMachine.CSCategory Category;

        public int DL_Year;
        public int DL_Day;
        public int DL_Month;
        public long FileLength;

        /// <summary>
        /// Decides which name ToString shows; it stays false until ShowDispname(true) is called.
        /// </summary>
        bool bShowDispName = false;

        public void ShowDispname(bool bSHow){ bShowDispName = bSHow; }

        /// <summary>
        /// Returns FileName, or DisplayName when display is on, and falls back to the default
        /// object text when the chosen name is null or empty. Example: FileName "a.fd" with display
        /// off gives "a.fd"; display on with no DisplayName gives the full type name.
        /// </summary>
        public override string ToString()
        {
            string  tmp = FileName;
            if (bShowDispName) tmp = DisplayName;
            if (tmp == null || tmp == "") return base.ToString();
            else return tmp;
        }
    }

    /// <summary>
    /// A bag of settings held in public fields with defaults. Its three duration fields start with
    /// the same values as those in GameInfo, but nothing here copies values between the two.
    /// </summary>
    public class Configuration
    {
        public string Version;
        public RED_StateMachine.MapVersion MapVersion;
        public bool bMultiShape;
        
        public RED_StateMachine.CSCategory Category;

        public RED_StateMachine.CsBotType BotType;

        public string CsBot_RDI_File;
        public string CsBot_BotNRoll_RDI_File;
        public string RDI_File;
        
        public bool bRememberMe = false;
        public RED_StateMachine.RSUserType User = RED_StateMachine.RSUserType.Developer;

        public int MovingObjectInWorld2 = 2;    
                        
        public string RealField_File;
        public string Primary_RealField_File;
        public string Secondary_RealField_File;
                              
        public string VirtualField_File;
        public string Primary_VirtualField_File;
        public string Secondary_VirtualField_File;

        public int SelectField;

        public bool bRegenrateGem = false;
        public bool bRandomPlaceGem = false;
        public bool bStoppedWhenCollectedAllGem = false;
        public bool bSetCompetitionDuration = false; // For VR

        public int CompetitionDuration_CS = 5; // 5 Min.
        public int CompetitionDuration_CS_Diff = 2; // 2 Min.
        public int CompetitionDuration_VR = 3; // 3 Min.

        public FieldFile fieldFile;

    }

    #endregion

}

namespace CS.Rescue
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Microsoft.Ccr.Core;
    using Microsoft.Ccr.Adapters.WinForms;
    using Microsoft.Dss.Core.Attributes;
    using Microsoft.Dss.ServiceModel.Dssp;
    using Microsoft.Dss.ServiceModel.DsspServiceBase;
    using Microsoft.Dss.Services.SubscriptionManager;
    using Microsoft.Robotics.PhysicalModel;
    using Microsoft.Robotics.Simulation.Engine;

    /// <summary>
    /// Main Program class
    /// </summary>
    [Contract(Contract.Identifier)]
    [DisplayName("(User) Simulation Empty Project")]
    [Description("Minimal base template for developing a service that uses the simulation engine")]
    class CSRescueServiceService : DsspServiceBase
    {
        [ServiceState]
        CSRescueServiceState _state = new CSRescueServiceState();

        [ServicePort("/CSRescueService", AllowMultipleInstances = true)]
        CSRescueServiceOperations _mainPort = new CSRescueServiceOperations();

        [SubscriptionManagerPartner]
        SubscriptionManagerPort _submgrPort = new SubscriptionManagerPort();


        [Partner("SimulationEngine",
        Contract = Microsoft.Robotics.Simulation.Engine.Proxy.Contract.Identifier,
        CreationPolicy = PartnerCreationPolicy.UseExistingOrCreate)]
        Microsoft.Robotics.Simulation.Engine.Proxy.SimulationEnginePort _simulationEnginePort =
             new Microsoft.Robotics.Simulation.Engine.Proxy.SimulationEnginePort();

        Microsoft.Robotics.Simulation.Engine.Proxy.SimulationEnginePort _simulationEngineNotify =
            new Microsoft.Robotics.Simulation.Engine.Proxy.SimulationEnginePort();
        /// <summary>
        /// The same port instance is listened to in Start and handed to the form in StartForm, so
        /// an OmMyShutDown posted by the form reaches OmMyShutDownHandler.
        /// </summary>
        DriveControlEvents _eventsPort = new DriveControlEvents();

        /// <summary>
        /// Service Constructor
        /// </summary>
        public CSRescueServiceService(DsspServiceCreationPort creationPort) :
                base(creationPort)
        {
        }


        /// <summary>
        /// Service Start
        /// </summary>
        protected override void Start()
        {
            // The steps run as camera, then world, then the receiver, then the form, so the form
            // is created only after the shutdown receiver is active.
            base.Start();

            SetupCamera();
            PopulateWorld();

            // Shutdown messages are handled one at a time in the exclusive group, and the true
            // flag keeps the receiver active after each message. Only the OmMyShutDown side of the
            // port set is wired here.
            Activate(Arbiter.Interleave(
       new TeardownReceiverGroup(),
       new ExclusiveReceiverGroup(
        Arbiter.ReceiveWithIterator(true, _eventsPort, OmMyShutDownHandler)
       ),
       new ConcurrentReceiverGroup()
       ));

            // RunForm has the WinForms adapter call StartForm and show the form on its own UI
            // thread.
            WinFormsServicePort.Post(new RunForm(StartForm));
        }


        /// <summary>
        /// A fixed view: the eye sits at (0, 2.79, -2.21) and looks at (0, 0.44, -0.22), so it
        /// points downward and toward positive Z.
        /// </summary>
        void SetupCamera()
        {

            CameraView view = new CameraView();

            view.EyePosition = new Vector3(0.0f, 2.79f, -2.21f);
            view.LookAtPoint = new Vector3(0.0f, 0.44f, -0.22f);
            SimulationEngine.GlobalInstancePort.Update(view);
        }

        void PopulateWorld()
        {
            AddSky();
            AddGround();
        }

        void AddSky()
        {
            // add 3D model of sky
            VisualEntity sky = new SkyDomeEntity(
                "skydome.dds",           //hemisphere mesh
                "sky_diff.dds"           //texture for sky dome
                );
            SimulationEngine.GlobalInstancePort.Insert(sky);


            // Two omni lights are added, both without shadows: a dim grey at 0.2 and a brighter
            // grey at 0.56. Their directions differ only in the sign of Z.
            LightSourceEntity sun = new LightSourceEntity();
            sun.State.Name = "Sun";
            sun.CastsShadows = false;
            sun.Type = LightSourceEntityType.Omni;
            sun.Color = new Vector4(0.2f, 0.2f, 0.2f, 1.0f);
            sun.Direction = new Vector3(-1.0f, -1.0f, 0.5f);
            SimulationEngine.GlobalInstancePort.Insert(sun);

            LightSourceEntity sun1 = new LightSourceEntity();
            sun1.State.Name = "Sun1";
            sun1.CastsShadows = false;
            sun1.Type = LightSourceEntityType.Omni;
            sun1.Color = new Vector4(0.56f, 0.56f, 0.56f, 1.0f);
            sun1.Direction = new Vector3(-1.0f, -1.0f, -0.5f);
            SimulationEngine.GlobalInstancePort.Insert(sun1);
        }

        void AddGround()
        {
            HeightFieldEntity ground = new HeightFieldEntity(
                "simple ground",
                "03RamieSc.dds",
                new Microsoft.Robotics.Simulation.Physics.MaterialProperties("ground", 0.2f, 0.5f, 1.5f));

            SimulationEngine.GlobalInstancePort.Insert(ground);
        }

        #region My Code

        /// <summary>
        /// Creates the control form and gives it _eventsPort before returning it for the adapter to
        /// show.
        /// </summary>
        System.Windows.Forms.Form StartForm()
        {

            RCJ_ControlForm mForm = new RCJ_ControlForm("YOUR_FORM_KEY");
            mForm.eventsPort = _eventsPort;
            return mForm;
        }

        #endregion

        #region Handlers
        /// <summary>
        /// Handles OmMyShutDown by calling Shutdown on the control panel port; the iterator then
        /// ends at once with no further steps.
        /// </summary>
        IEnumerator<ITask> OmMyShutDownHandler(OmMyShutDown shutdown)
        {
            base.ControlPanelPort.Shutdown();
            yield break;
        }
        #endregion
        /// <summary>
        /// Passes each subscription request to the subscription manager partner, which answers on
        /// the request's response port.
        /// </summary>
        [ServiceHandler]
        public void SubscribeHandler(Subscribe subscribe)
        {
            SubscribeHelper(_submgrPort, subscribe.Body, subscribe.ResponsePort);
        }

        
    }

    /// <summary>
    /// CSRescueService Contract class
    /// </summary>
    public sealed class Contract
    {
        /// <summary>
        /// DSSP Service Contract
        /// </summary>
        [DataMember]
        public const string Identifier = "http://zallerarobot.org/2018/01/csrescuew.html";
    }

    /// <summary>
    /// CSRescueService State
    /// </summary>
    [DataContract]
    public class CSRescueServiceState
    {
    }

    /// <summary>
    /// Main Service Port defines the operations
    /// that are exposed by the service
    /// Generally includes Get, Subscribe and DsspOperation
    /// </summary>
    [ServicePort]
    public class CSRescueServiceOperations : PortSet<DsspDefaultLookup,
                DsspDefaultDrop, Get, Subscribe>
    {
    }
}

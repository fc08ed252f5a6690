using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Robotics.Simulation.Physics;

namespace CS.Rescue.Lib
{
    /// <summary>
    /// A map's scene object. It is shown only between its appear and disappear times (game
    /// seconds; a disappear time of 0 or less means no end, so 0 and 0 is always) and always while
    /// the game is Ready. Hiding leaves its pose alone, so the poses that Ctrl+F10 reads back are
    /// always where the objects stand.
    /// </summary>
    public class RE_TriAngleMeshEntity : TriangleMeshEnvironmentEntity
    {
        int appearTime;
        int disappearTime;

        /// <summary>Whether the object is in the scene at the moment.</summary>
        public bool Shown { get; private set; } = true;

        /// <summary>The robots of the game, for objects that act on them.</summary>
        public DIY_WheelWithArm_RobotEntity BlueRobot;
        public DIY_WheelWithArm_RobotEntity RedRobot;

        public RE_TriAngleMeshEntity(Microsoft.Robotics.PhysicalModel.Vector3 position, string meshFile, MaterialProperties material)
            : base(position, meshFile, material) { }

        public void SetShowTime(int appear, int disappear)
        {
            appearTime = appear;
            disappearTime = disappear;
        }

        public void SetRobots(DIY_WheelWithArm_RobotEntity blue, DIY_WheelWithArm_RobotEntity red)
        {
            BlueRobot = blue;
            RedRobot = red;
        }

        public override void Update(FrameUpdate update)
        {
            double seconds = GameInfo.elapse_time.TotalSeconds;
            Shown = GameInfo.game_state == GameState.Ready ||
                (seconds >= appearTime && (disappearTime <= 0 || seconds < disappearTime));
        }
    }
}

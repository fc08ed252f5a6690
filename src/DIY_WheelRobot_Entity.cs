using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Xna.Framework;

namespace CS.Rescue.Lib
{
    public class DIY_WheelRobot_Entity : VisualEntity
    {
        public float SpeedRatio = 1;
        public virtual void SetSpeed(int left, int right) { }
        public void SetPose(Vector3 position, Vector3 rotation) { Position = position; Rotation = rotation; }
        public Vector3 GetPosition() { return Position; }
    }
}

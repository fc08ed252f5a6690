using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Xna.Framework;

namespace CS.Rescue.Lib
{
    public class RE_GEM : VisualEntity
    {
        public GemType Type;
        public RE_GEM(string name, GemType type, Vector3 position) { State.Name = name; Type = type; Position = position; }
        public void SetPose(Vector3 position) { Position = position; }
    }
}

using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Xna.Framework;

namespace CS.Rescue.Lib
{
    /// <summary>
    /// A gem on a field: the control form makes one for each gem of a map's design and for each
    /// super object a deposit creates, and moves it with SetPose (a found gem leaves the field,
    /// Reset puts it back).
    /// </summary>
    public class RE_GEM : VisualEntity
    {
        public GemType Type;

        public RE_GEM(string name, GemType type, Vector3 position)
        {
            State.Name = name;
            State.Flags = EntitySimulationModifiers.Kinematic;
            Type = type;
            Position = position;
        }

        /// <summary>Puts the gem at the world position.</summary>
        public void SetPose(Vector3 position)
        {
            Position = position;
        }
    }
}

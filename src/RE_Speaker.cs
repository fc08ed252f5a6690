using Microsoft.Robotics.Simulation.Engine;

namespace CS.Rescue.Lib
{
    public class RE_Speaker : VisualEntity
    {
        public string Text = "";
        public void Start() { }
        public void Play() { }
    }
}

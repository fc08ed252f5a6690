using Microsoft.Robotics.Simulation.Engine;

namespace CS.Rescue.Lib
{
    public class ViewUpdateEntity : VisualEntity
    {
        public int Category;
        public int FieldID = 1;
        public void UpdateCameraView() { }
    }
}

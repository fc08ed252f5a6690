using System.Collections.Generic;
using Microsoft.Robotics.Simulation.Engine;
using CS.Rescue.Map;

namespace CS.Rescue.Lib
{
    public class IAgent : VisualEntity
    {
        public IAgent(string meshFile, FieldDesigner field, List<VisualEntity> movingObjects) { }
        public void Move() { }
        public void ResetPose() { }
        public void SetMovingObjs(List<VisualEntity> movingObjects) { }
    }
}

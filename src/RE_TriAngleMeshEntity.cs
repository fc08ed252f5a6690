using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Robotics.Simulation.Physics;

namespace CS.Rescue.Lib
{
    public class RE_TriAngleMeshEntity : TriangleMeshEnvironmentEntity
    {
        public RE_TriAngleMeshEntity(Microsoft.Robotics.PhysicalModel.Vector3 position, string meshFile, MaterialProperties material)
            : base(position, meshFile, material) { }
        public void SetShowTime(int appear, int disappear) { }
        public void SetRobots(DIY_WheelWithArm_RobotEntity blue, DIY_WheelWithArm_RobotEntity red) { }
    }
}

using System.Collections.Generic;
using System.Drawing;
using Microsoft.Robotics.Simulation.Engine;
using CS.Rescue.Lib;
using CS.Rescue.Map;

namespace CS.Rescue
{
    /// <summary>
    /// Every entity of the scene that the control form works with.
    /// </summary>
    public class AllEntities
    {
        public DIY_WheelWithArm_RobotEntity Virtual_Blue;
        public DIY_WheelWithArm_RobotEntity Virtual_Red;
        public WheelBot_Real Real_Blue;
        public WheelBot_Real Real_Red;
        public VisualEntity SelectedRobot;

        public FieldDesigner Field1;
        public FieldDesigner Field2;
        public FieldDesigner CurField;
        public Bitmap FieldMap1;
        public Bitmap FieldMap2;

        public List<IAgent> IAgents = new List<IAgent>();
        public List<RE_TriAngleMeshEntity> EnObjs = new List<RE_TriAngleMeshEntity>();
        public RE_Speaker Player;
        public ViewUpdateEntity ViewUpdater;
    }
}

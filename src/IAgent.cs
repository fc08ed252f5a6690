using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Xna.Framework;
using CS.Rescue.Map;
using CS.Base.Doc;

namespace CS.Rescue.Lib
{
    /// <summary>
    /// A moving object of World 2. It wanders across its field, one step for each Move (the
    /// control form's tick calls it every 50 ms during a World 2 game), and keeps clear of the
    /// field's obstacles and edge and of the other moving objects (the robots and the other
    /// agents): when the way ahead is blocked it stays put and turns away. Its start is a free
    /// point of the field, chosen once when it is made; ResetPose puts it back there.
    /// </summary>
    public class IAgent : VisualEntity
    {
        /// <summary>Metres per Move: 0.2 m/s at the form's 50 ms tick.</summary>
        public const float Step = 0.01f;
        /// <summary>Half the agent's width (the mesh is a 0.12 m box), with a little room.</summary>
        public const float Radius = 0.08f;
        /// <summary>The distance between centres it keeps from any other moving object.</summary>
        public const float ClearDistance = 0.25f;

        static readonly Random random = new Random();

        FieldDesigner field;
        List<VisualEntity> movingObjs = new List<VisualEntity>();
        Vector3 startPosition;
        Vector3 startRotation;

        public IAgent(string meshFile, FieldDesigner field, List<VisualEntity> movingObjects)
        {
            this.field = field;
            State.Assets.Mesh = CSF.NativePath(meshFile);
            State.Flags = EntitySimulationModifiers.Kinematic;
            SetMovingObjs(movingObjects);

            List<Vector3> others = new List<Vector3>();
            foreach (VisualEntity ve in movingObjs) others.Add(ToLocal(ve.Position));
            Vector2 dim = field.field_info.Dimension;
            Vector3 wish;
            float yaw;
            lock (random)
            {
                wish = new Vector3((float)(random.NextDouble() - 0.5) * (dim.X - 4 * Radius), 0,
                    (float)(random.NextDouble() - 0.5) * (dim.Y - 4 * Radius));
                yaw = (float)(random.NextDouble() * 360);
            }
            Vector3 local = field.FindNearestPoint_ForPlacing(wish, others);
            startPosition = new Vector3(local.X + field.Position.X, 0.01f, local.Z + field.Position.Z);
            startRotation = new Vector3(0, yaw, 0);
            ResetPose();
        }

        /// <summary>One step ahead, or a turn away when the way ahead is blocked.</summary>
        public void Move()
        {
            float yaw = Rotation.Y;
            Vector3 next = Position + Heading(yaw) * Step;
            if (IsFree(next, yaw))
            {
                Position = next;
                return;
            }

            float turn;
            lock (random)
            {
                turn = 90 + (float)random.NextDouble() * 90;
                if (random.Next(2) == 0) turn = -turn;
            }
            yaw = (yaw + turn) % 360;
            if (yaw < 0) yaw += 360;
            Rotation = new Vector3(0, yaw, 0);
        }

        /// <summary>Back to the start pose chosen when the agent was made.</summary>
        public void ResetPose()
        {
            Position = startPosition;
            Rotation = startRotation;
        }

        /// <summary>The robots and agents to keep clear of; the agent itself may be among them.</summary>
        public void SetMovingObjs(List<VisualEntity> movingObjects)
        {
            List<VisualEntity> objs = new List<VisualEntity>();
            if (movingObjects != null)
                foreach (VisualEntity ve in movingObjects)
                    if (ve != null && ve != this) objs.Add(ve);
            movingObjs = objs;
        }

        /// <summary>
        /// Whether the agent may stand at the world point going this way: its front edge (ahead
        /// and at 45 degrees to each side) is inside the field and on no obstacle, and it comes
        /// no nearer to a moving object that is already too near.
        /// </summary>
        bool IsFree(Vector3 next, float yaw)
        {
            Vector2 dim = field.field_info.Dimension;
            for (int side = -1; side <= 1; side++)
            {
                Vector3 probe = ToLocal(next + Heading(yaw + side * 45) * Radius);
                if (Math.Abs(probe.X) > dim.X / 2 || Math.Abs(probe.Z) > dim.Y / 2) return false;
                if (field.IsOutField_NoFrame(probe.X, probe.Z)) return false;
                if (field.IsObstacle(probe.X, probe.Z)) return false;
            }

            foreach (VisualEntity ve in movingObjs)
            {
                Vector3 other = ve.Position; other.Y = 0;
                Vector3 from = Position; from.Y = 0;
                Vector3 to = next; to.Y = 0;
                float dist = Vector3.Distance(to, other);
                if (dist < ClearDistance && dist <= Vector3.Distance(from, other)) return false;
            }
            return true;
        }

        Vector3 ToLocal(Vector3 world)
        {
            return new Vector3(world.X - field.Position.X, 0, world.Z - field.Position.Z);
        }

        /// <summary>The world direction of a yaw in degrees.</summary>
        static Vector3 Heading(float yaw)
        {
            double rad = yaw * Math.PI / 180;
            return new Vector3((float)Math.Sin(rad), 0, (float)Math.Cos(rad));
        }
    }
}

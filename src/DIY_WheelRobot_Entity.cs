using System;
using Microsoft.Robotics.Simulation.Engine;
using Microsoft.Xna.Framework;
using CS.Rescue.Map;

namespace CS.Rescue.Lib
{
    /// <summary>
    /// A two-wheeled robot that drives itself on every frame from its wheel speeds. A speed unit
    /// is 2 cm/s, so a robot at 3, 3 crosses a 2.4 m field in 40 s; SpeedRatio scales both wheels
    /// (the rules slow a robot in swampland). The heading is Rotation.Y in degrees and forward is
    /// (sin yaw, 0, cos yaw); a faster right wheel turns the robot left, towards a larger yaw.
    /// The robot does not drive into an obstacle of its field.
    /// </summary>
    public class DIY_WheelRobot_Entity : VisualEntity
    {
        /// <summary>Metres per second for one unit of wheel speed.</summary>
        public const float SpeedUnit = 0.02f;
        /// <summary>The distance between the wheels in metres.</summary>
        public const float WheelBase = 0.1f;
        public const int MaxWheelSpeed = 5;

        public float SpeedRatio = 1;

        /// <summary>Guards the pose and the speeds, which the frame loop and the form both use.</summary>
        protected readonly object sync = new object();
        int speedLeft, speedRight;

        /// <summary>Sets the wheel speeds, each limited to -5..5.</summary>
        public virtual void SetSpeed(int left, int right)
        {
            lock (sync)
            {
                speedLeft = Math.Max(-MaxWheelSpeed, Math.Min(MaxWheelSpeed, left));
                speedRight = Math.Max(-MaxWheelSpeed, Math.Min(MaxWheelSpeed, right));
            }
        }

        public void SetPose(Vector3 position, Vector3 rotation)
        {
            lock (sync)
            {
                Position = position;
                Rotation = rotation;
                OnPoseChanged();
            }
        }

        public Vector3 GetPosition() { return Position; }

        /// <summary>Called, under the lock, whenever the pose changes.</summary>
        protected virtual void OnPoseChanged() { }

        /// <summary>Whether the wheels turn at the moment; false holds the robot still.</summary>
        protected virtual bool CanDrive() { return true; }

        public override void Update(FrameUpdate update)
        {
            // A long pause of the frame loop must not make the robot jump.
            float dt = (float)Math.Min(update.ElapsedTime, 0.1);
            lock (sync)
            {
                if (!CanDrive() || (speedLeft == 0 && speedRight == 0)) return;

                float left = speedLeft * SpeedUnit * SpeedRatio;
                float right = speedRight * SpeedUnit * SpeedRatio;
                float turn = (right - left) / WheelBase * dt;
                float yaw = Rotation.Y * (float)Math.PI / 180;
                float mid = yaw + turn / 2;
                float step = (left + right) / 2 * dt;

                Vector3 next = Position + new Vector3((float)Math.Sin(mid), 0, (float)Math.Cos(mid)) * step;
                FieldDesigner field = FieldDesigner.FindField(next);
                if (field == null || !field.IsObstacle(next.X - field.Position.X, next.Z - field.Position.Z))
                    Position = next;
                Rotation = new Vector3(Rotation.X, (yaw + turn) * 180 / (float)Math.PI, Rotation.Z);
                OnPoseChanged();
            }
        }
    }
}

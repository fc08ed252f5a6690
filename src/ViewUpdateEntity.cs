using Microsoft.Robotics.Simulation.Engine;
using CS.Rescue.Map;
using pm = Microsoft.Robotics.PhysicalModel;

namespace CS.Rescue.Lib
{
    /// <summary>
    /// Points the main camera at the current field. The control form sets FieldID on every tick
    /// and calls UpdateCameraView when it changes the field itself; every frame the entity also
    /// follows a FieldID that the camera does not show yet.
    /// </summary>
    public class ViewUpdateEntity : VisualEntity
    {
        /// <summary>How many worlds the category plays: 1 for PRI, 2 for the others.</summary>
        public int WorldCount;
        public int FieldID = 1;

        /// <summary>The field the camera shows; 0 while it shows none.</summary>
        int shownFieldID = 0;

        // The camera's place relative to the field's centre: the same view of field 1 as the
        // service's start-up camera.
        static readonly pm.Vector3 EyeOffset = new pm.Vector3(0.0f, 2.79f, -2.21f);
        static readonly pm.Vector3 LookAtOffset = new pm.Vector3(0.0f, 0.44f, -0.22f);

        /// <summary>Points the main camera at the field FieldID names, once that field is loaded.</summary>
        public void UpdateCameraView()
        {
            int id = FieldID;
            FieldDesigner field = FieldDesigner.GetField(id);
            if (field == null) return;

            CameraView view = new CameraView();
            view.EyePosition = Add(field.Position, EyeOffset);
            view.LookAtPoint = Add(field.Position, LookAtOffset);
            SimulationEngine.GlobalInstancePort.Update(view);
            shownFieldID = id;
        }

        public override void Update(FrameUpdate update)
        {
            if (FieldID != shownFieldID) UpdateCameraView();
            base.Update(update);
        }

        static pm.Vector3 Add(pm.Vector3 a, pm.Vector3 b)
        {
            return new pm.Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }
    }
}

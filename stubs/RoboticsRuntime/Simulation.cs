// Stand-in for the robotics simulation engine. It renders nothing and simulates no physics: it
// keeps the inserted entities and the main camera, and runs one plain frame loop that calls each
// entity's Initialize once and its Update on every frame, so entities that move themselves move.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using xna = Microsoft.Xna.Framework;
using pm = Microsoft.Robotics.PhysicalModel;

namespace Microsoft.Robotics.Simulation
{
    /// <summary>Property-grid editor for nested objects.</summary>
    public class GenericObjectEditor : System.Drawing.Design.UITypeEditor { }
}

namespace Microsoft.Robotics.Simulation.Physics
{
    public class MaterialProperties
    {
        public string Name;
        public float Restitution, DynamicFriction, StaticFriction;

        public MaterialProperties(string name, float restitution, float dynamicFriction, float staticFriction)
        {
            Name = name; Restitution = restitution; DynamicFriction = dynamicFriction; StaticFriction = staticFriction;
        }
    }

    public class BoxShapeProperties
    {
        public float Mass;
        public pm.Pose LocalPose;
        public pm.Vector3 Dimensions;
        public pm.Vector4 DiffuseColor;

        public BoxShapeProperties(float mass, pm.Pose localPose, pm.Vector3 dimensions)
        {
            Mass = mass; LocalPose = localPose; Dimensions = dimensions;
        }
    }

    public class BoxShape
    {
        public BoxShapeProperties BoxState;
        public BoxShape(BoxShapeProperties properties) { BoxState = properties; }
    }

    /// <summary>Property-grid editor that picks a mesh file.</summary>
    public class MeshOpenFileNameEditor : System.Windows.Forms.Design.FileNameEditor { }
}

namespace Microsoft.Robotics.Simulation.Engine
{
    using Microsoft.Robotics.Simulation.Physics;

    [Flags]
    public enum EntitySimulationModifiers { None = 0, Kinematic = 1, IgnoreGravity = 2 }

    public class EntityAssets
    {
        public string DefaultTexture;
        public string Mesh;
    }

    public class EntityState
    {
        public string Name;
        public EntityAssets Assets = new EntityAssets();
        public EntitySimulationModifiers Flags;
    }

    public class FrameUpdate
    {
        /// <summary>Seconds since the previous frame.</summary>
        public double ElapsedTime;
        public FrameUpdate(double elapsedTime) { ElapsedTime = elapsedTime; }
    }

    public class VisualEntity
    {
        public EntityState State = new EntityState();
        /// <summary>World position in metres; Y is up.</summary>
        public xna.Vector3 Position { get; set; }
        /// <summary>Rotation about X, Y and Z in degrees.</summary>
        public xna.Vector3 Rotation { get; set; }
        internal bool Initialized;

        public virtual void Initialize() { }
        public virtual void Update(FrameUpdate update) { }
    }

    public class CameraView
    {
        public pm.Vector3 EyePosition;
        public pm.Vector3 LookAtPoint;
    }

    public class SkyDomeEntity : VisualEntity
    {
        public SkyDomeEntity(string mesh, string texture) { State.Name = "Sky"; State.Assets.Mesh = mesh; State.Assets.DefaultTexture = texture; }
    }

    public enum LightSourceEntityType { Directional, Omni, Spot }

    public class LightSourceEntity : VisualEntity
    {
        public bool CastsShadows;
        public LightSourceEntityType Type;
        public pm.Vector4 Color;
        public pm.Vector3 Direction;
    }

    public class HeightFieldEntity : VisualEntity
    {
        public MaterialProperties Material;
        public HeightFieldEntity(string name, string texture, MaterialProperties material)
        {
            State.Name = name; State.Assets.DefaultTexture = texture; Material = material;
        }
    }

    public class SingleShapeEntity : VisualEntity
    {
        public BoxShape BoxShape;
        public pm.Vector3 MeshScale;
        public SingleShapeEntity(BoxShape shape, pm.Vector3 initialPosition)
        {
            BoxShape = shape; Position = new xna.Vector3(initialPosition.X, initialPosition.Y, initialPosition.Z);
        }
    }

    public class TriangleMeshEnvironmentEntity : VisualEntity
    {
        public MaterialProperties Material;
        public TriangleMeshEnvironmentEntity(pm.Vector3 position, string mesh, MaterialProperties material)
        {
            Position = new xna.Vector3(position.X, position.Y, position.Z); State.Assets.Mesh = mesh; Material = material;
        }
    }

    public class SimulationEnginePort
    {
        readonly List<VisualEntity> entities = new List<VisualEntity>();
        Thread loop;

        /// <summary>The view of the main camera, as last set through Update.</summary>
        public CameraView MainCamera { get; private set; }

        /// <summary>Seconds between two frames of the frame loop.</summary>
        public double FramePeriod = 0.02;

        /// <summary>
        /// Insert only adds the entity to a list and, on the first call, starts the frame thread;
        /// no physics body or render object is created. The same entity inserted twice is listed
        /// twice: Initialize still runs once, because the Initialized flag is on the object, but
        /// Update runs twice per frame.
        /// </summary>
        public void Insert(VisualEntity entity)
        {
            lock (entities) entities.Add(entity);
            lock (this)
            {
                if (loop != null) return;
                loop = new Thread(RunFrames) { IsBackground = true, Name = "Simulation frames" };
                loop.Start();
            }
        }

        /// <summary>
        /// Update only stores the view so MainCamera can return it; no view is rendered from it.
        /// </summary>
        public void Update(CameraView view) { MainCamera = view; }

        public List<VisualEntity> Entities { get { lock (entities) return new List<VisualEntity>(entities); } }

        public VisualEntity Find(string name) { return Entities.Find(e => e.State.Name == name); }

        /// <summary>Runs one frame: each new entity is initialised, then every entity is updated.</summary>
        public void Step(double seconds)
        {
            foreach (VisualEntity entity in Entities)
            {
                try
                {
                    if (!entity.Initialized) { entity.Initialized = true; entity.Initialize(); }
                    entity.Update(new FrameUpdate(seconds));
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Entity " + entity.State.Name + ": " + ex.Message);
                }
            }
        }

        void RunFrames()
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (true)
            {
                Thread.Sleep(TimeSpan.FromSeconds(FramePeriod));
                double now = clock.Elapsed.TotalSeconds;
                // Each frame gets the time measured since the previous frame, not FramePeriod. For
                // example, a sleep of 0.02 s that ends 0.025 s after the last frame gives
                // ElapsedTime 0.025.
                Step(now - last);
                last = now;
            }
        }
    }

    public static class SimulationEngine
    {
        public static readonly SimulationEnginePort GlobalInstancePort = new SimulationEnginePort();
    }
}

namespace Microsoft.Robotics.Simulation.Engine.Proxy
{
    public static class Contract
    {
        public const string Identifier = "http://schemas.microsoft.com/robotics/2006/04/simulationengine.html";
    }

    public class SimulationEnginePort : Microsoft.Ccr.Core.PortSet<Microsoft.Dss.ServiceModel.Dssp.Get, Microsoft.Dss.ServiceModel.Dssp.Subscribe>
    {
    }
}

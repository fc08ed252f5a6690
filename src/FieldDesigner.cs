using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using CS.Base.Doc;

// A field's map bitmaps (Background, ObjectBox, Trap, SpecialZone, SwampLand, Obstacle) each cover
// the whole field, at any size. In the five zone bitmaps a dark pixel (mean of R, G and B below
// 128, e.g. black) marks the zone and a light one (e.g. white) is free: ObjectBox marks the
// collection boxes, Trap the traps, SpecialZone the blind areas, SwampLand the swamps and Obstacle
// what robots cannot drive through. The Background is the ground the colour sensors see.

namespace CS.Rescue.Map
{
    public class FieldInfo
    {
        string backGroundPic;

        /// <summary>The background bitmap's path; Windows separators become this system's.</summary>
        public string BackGroundPic
        {
            get { return backGroundPic; }
            set { backGroundPic = value == null ? null : CSF.NativePath(value); }
        }

        /// <summary>X is the field's width and Y its depth, in metres.</summary>
        public Vector2 Dimension = new Vector2(2.4f, 1.8f);
        /// <summary>How many gems a robot carries at most.</summary>
        public int MaxLoadGem = 6;
        /// <summary>The teleport points in map order: field-local x, y, z and the yaw in W.</summary>
        public List<Vector4> TeleportBlue = new List<Vector4>();
        public List<Vector4> TeleportRed = new List<Vector4>();
        public Vector4 StartBlue;
        public Vector4 StartRed;
    }

    /// <summary>
    /// One field of a loaded map: its design, its zone bitmaps and the queries the rules ask. All
    /// queries take field-local metres (x, z): the field is centred on Position, and pixel
    /// (px, py) of a W x H bitmap lies at x = -(px / W - 0.5) * Dimension.X,
    /// z = -(py / H - 0.5) * Dimension.Y.
    /// </summary>
    public class FieldDesigner
    {
        /// <summary>Width of the band along the field's edge that counts as out with the frame.</summary>
        public const float FrameWidth = 0.05f;
        /// <summary>Half a robot's size: a placed point keeps this far from obstacles and the edge.</summary>
        public const float Clearance = 0.1f;
        /// <summary>A placed point keeps this far from the other robots and agents.</summary>
        public const float KeepAway = 0.2f;
        const float SearchStep = 0.02f;

        static readonly List<FieldDesigner> loaded = new List<FieldDesigner>();

        public FieldInfo field_info = new FieldInfo();
        public Microsoft.Robotics.PhysicalModel.Vector3 Position;
        public int ID;
        public List<FieldObject> Gems = new List<FieldObject>();

        Layer background, objectBox, trap, specialZone, swampLand, obstacle;

        /// <summary>The loaded field that holds the world point, or null.</summary>
        public static FieldDesigner FindField(Vector3 world)
        {
            lock (loaded)
            {
                foreach (FieldDesigner field in loaded)
                    if (field.IsOnField(world.X - field.Position.X, world.Z - field.Position.Z, 0)) return field;
            }
            return null;
        }

        /// <summary>The loaded field with this ID, or null.</summary>
        public static FieldDesigner GetField(int id)
        {
            lock (loaded) return loaded.Find(f => f.ID == id);
        }

        /// <summary>The background's colour at the field-local point; white off the field.</summary>
        public Color GetBackgroundColor(float x, float z)
        {
            if (background == null) return Color.White;
            int argb;
            if (!background.Pixel(this, x, z, out argb)) return Color.White;
            return Color.FromArgb(argb);
        }

        /// <summary>Whether the obstacle bitmap marks the point; off the field is no obstacle.</summary>
        public bool IsObstacle(float x, float z) { return Marked(obstacle, x, z); }

        /// <summary>
        /// Reads the field's design from its world: size, gems, start poses and teleport points (in
        /// the order they appear). The flag tells the SEC and BNR categories from the others; their
        /// maps read the same.
        /// </summary>
        public void LoadField2016(ref FieldWorld world, bool bSEC)
        {
            field_info.Dimension = world.Dimension;
            field_info.MaxLoadGem = world.MaxLoadGem;
            Gems.Clear();
            field_info.TeleportBlue.Clear();
            field_info.TeleportRed.Clear();
            foreach (FieldObject fo in world.FieldObjects)
            {
                Vector4 pose = new Vector4(fo.CX, fo.CV, fo.CY, fo.Rot);
                switch (fo.ObjType)
                {
                    case FieldObjectType.Gem: Gems.Add(fo); break;
                    case FieldObjectType.BlueStart: field_info.StartBlue = pose; break;
                    case FieldObjectType.RedStart: field_info.StartRed = pose; break;
                    case FieldObjectType.BlueTeleport: field_info.TeleportBlue.Add(pose); break;
                    case FieldObjectType.RedTeleport: field_info.TeleportRed.Add(pose); break;
                }
            }
        }

        /// <summary>
        /// Reads the five zone bitmaps and the background (field_info.BackGroundPic) into memory,
        /// leaving the files unlocked; a missing file marks nothing. The field then counts as
        /// loaded for FindField and GetField, in place of one with the same ID.
        /// </summary>
        public void InitFieldMapInfo(string objectBox, string trap, string specialZone, string swampLand, string obstacle)
        {
            background = Layer.Load(field_info.BackGroundPic);
            this.objectBox = Layer.Load(objectBox);
            this.trap = Layer.Load(trap);
            this.specialZone = Layer.Load(specialZone);
            this.swampLand = Layer.Load(swampLand);
            this.obstacle = Layer.Load(obstacle);
            lock (loaded)
            {
                loaded.RemoveAll(f => f.ID == ID);
                loaded.Add(this);
            }
        }

        /// <summary>Start_Box inside a collection box, Out_Field anywhere else.</summary>
        public FieldObjectType IsInObjectBox(float x, float z)
        {
            return Marked(objectBox, x, z) ? FieldObjectType.Start_Box : FieldObjectType.Out_Field;
        }

        public bool IsInTrap(float x, float z) { return Marked(trap, x, z); }
        public bool IsInSwampLand(float x, float z) { return Marked(swampLand, x, z); }
        /// <summary>Whether the point lies in a special zone, where robots lose their position.</summary>
        public bool IsInBlindArea(float x, float z) { return Marked(specialZone, x, z); }

        /// <summary>Whether the point is off the field.</summary>
        public bool IsOutField_NoFrame(float x, float z) { return !IsOnField(x, z, 0); }

        /// <summary>Whether the point is off the field or on its frame, the FrameWidth band along its edge.</summary>
        public bool IsOutField_WithFrame(float x, float z) { return !IsOnField(x, z, FrameWidth); }

        /// <summary>
        /// Where a robot is put back: the free point nearest its position (see
        /// FindNearestPoint_ForPlacing), as x, y, z and the yaw in W. A penalty keeps its heading;
        /// a relocation (bRelocate) turns it to face the field's centre.
        /// </summary>
        public Vector4 FindNearestResetPoint(Vector3 pos, Vector3 rot, List<Vector3> others, bool bRelocate)
        {
            Vector3 p = FindNearestPoint_ForPlacing(pos, others);
            float yaw = rot.Y;
            if (bRelocate && (p.X != 0 || p.Z != 0))
                yaw = (float)(Math.Atan2(-p.X, -p.Z) * 180 / Math.PI);
            return new Vector4(p.X, p.Y, p.Z, yaw);
        }

        /// <summary>
        /// The point nearest the given one (searched in rings of SearchStep) that is Clearance away
        /// from obstacles and from the field's edge and KeepAway from the others (field-local; their
        /// height is ignored). The given point's height is kept. With no such point, the given
        /// point.
        /// </summary>
        public Vector3 FindNearestPoint_ForPlacing(Vector3 pos, List<Vector3> others)
        {
            float reach = field_info.Dimension.X + field_info.Dimension.Y;
            for (float r = 0; r <= reach; r += SearchStep)
            {
                int n = Math.Max(1, (int)(2 * Math.PI * r / SearchStep));
                for (int i = 0; i < n; i++)
                {
                    double a = 2 * Math.PI * i / n;
                    float x = pos.X + r * (float)Math.Sin(a);
                    float z = pos.Z + r * (float)Math.Cos(a);
                    if (IsFree(x, z, others)) return new Vector3(x, pos.Y, z);
                }
            }
            return pos;
        }

        bool IsFree(float x, float z, List<Vector3> others)
        {
            if (!IsOnField(x, z, Clearance)) return false;
            if (others != null)
            {
                foreach (Vector3 o in others)
                {
                    float dx = o.X - x, dz = o.Z - z;
                    if (dx * dx + dz * dz < KeepAway * KeepAway) return false;
                }
            }
            float step = 0.01f;
            for (float dx = -Clearance; dx <= Clearance; dx += step)
                for (float dz = -Clearance; dz <= Clearance; dz += step)
                    if (dx * dx + dz * dz <= Clearance * Clearance && IsObstacle(x + dx, z + dz)) return false;
            return true;
        }

        bool IsOnField(float x, float z, float margin)
        {
            return Math.Abs(x) <= field_info.Dimension.X / 2 - margin && Math.Abs(z) <= field_info.Dimension.Y / 2 - margin;
        }

        bool Marked(Layer layer, float x, float z)
        {
            int argb;
            if (layer == null || !layer.Pixel(this, x, z, out argb)) return false;
            Color c = Color.FromArgb(argb);
            return c.R + c.G + c.B < 3 * 128;
        }

        /// <summary>A bitmap's pixels, read once.</summary>
        class Layer
        {
            int width, height;
            int[] argb;

            public static Layer Load(string file)
            {
                if (string.IsNullOrEmpty(file)) return null;
                file = CSF.NativePath(file);
                if (!File.Exists(file)) return null;
                Layer layer = new Layer();
                using (Bitmap bitmap = new Bitmap(file))
                {
                    layer.width = bitmap.Width;
                    layer.height = bitmap.Height;
                    layer.argb = new int[layer.width * layer.height];
                    BitmapData data = bitmap.LockBits(new Rectangle(0, 0, layer.width, layer.height),
                        ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    for (int row = 0; row < layer.height; row++)
                        Marshal.Copy(data.Scan0 + row * data.Stride, layer.argb, row * layer.width, layer.width);
                    bitmap.UnlockBits(data);
                }
                return layer;
            }

            /// <summary>The pixel at the field-local point; false off the bitmap.</summary>
            public bool Pixel(FieldDesigner field, float x, float z, out int value)
            {
                value = 0;
                int px = (int)Math.Floor((0.5 - x / field.field_info.Dimension.X) * width);
                int py = (int)Math.Floor((0.5 - z / field.field_info.Dimension.Y) * height);
                if (px < 0 || py < 0 || px >= width || py >= height) return false;
                value = argb[py * width + px];
                return true;
            }
        }
    }
}

using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CS.Rescue.Map
{
    public class FieldInfo
    {
        public string BackGroundPic;
        public Vector2 Dimension = new Vector2(2.4f, 1.8f);
        public int MaxLoadGem = 6;
        public List<Vector4> TeleportBlue = new List<Vector4>();
        public List<Vector4> TeleportRed = new List<Vector4>();
        public Vector4 StartBlue;
        public Vector4 StartRed;
    }

    public class FieldDesigner
    {
        public FieldInfo field_info = new FieldInfo();
        public Microsoft.Robotics.PhysicalModel.Vector3 Position;
        public int ID;
        public List<FieldObject> Gems = new List<FieldObject>();

        /// <summary>The loaded field that holds the world point, or null.</summary>
        public static FieldDesigner FindField(Vector3 world) { return null; }
        /// <summary>The loaded field with this ID, or null.</summary>
        public static FieldDesigner GetField(int id) { return null; }
        /// <summary>The background's colour at the field-local point.</summary>
        public System.Drawing.Color GetBackgroundColor(float x, float z) { return System.Drawing.Color.White; }
        public bool IsObstacle(float x, float z) { return false; }

        public void LoadField2016(ref FieldWorld world, bool bSEC) { }
        public void InitFieldMapInfo(string objectBox, string trap, string specialZone, string swampLand, string obstacle) { }
        public FieldObjectType IsInObjectBox(float x, float z) { return FieldObjectType.Out_Field; }
        public bool IsInTrap(float x, float z) { return false; }
        public bool IsInSwampLand(float x, float z) { return false; }
        public bool IsInBlindArea(float x, float z) { return false; }
        public bool IsOutField_NoFrame(float x, float z) { return false; }
        public bool IsOutField_WithFrame(float x, float z) { return false; }
        public Vector4 FindNearestResetPoint(Vector3 pos, Vector3 rot, List<Vector3> others, bool bRelocate) { return new Vector4(pos.X, pos.Y, pos.Z, rot.Y); }
        public Vector3 FindNearestPoint_ForPlacing(Vector3 pos, List<Vector3> others) { return pos; }
    }
}

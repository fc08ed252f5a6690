using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CS.Rescue.Map
{
    /// <summary>
    /// What a field object is. Out_Field and Start_Box are also the answers of
    /// FieldDesigner.IsInObjectBox; Trap, SwampLand, SpecialZone and Obstacle are the zones the
    /// map bitmaps mark.
    /// </summary>
    public enum FieldObjectType
    {
        Out_Field,
        Start_Box,
        Trap,
        SwampLand,
        SpecialZone,
        Obstacle,
        Entity,
        // The scene objects of a map are its entities: the load creates them and Ctrl+F10 saves
        // their poses back.
        SceneObject = Entity,
        Gem,
        BlueStart,
        RedStart,
        BlueTeleport,
        RedTeleport,
    }

    /// <summary>
    /// One object of a field, in field-local metres: CX and CY are the x and z of the field's
    /// plane, CV the height; Rot is the yaw in degrees, rX and rZ the other two rotations. ObjID is
    /// the GemType of a gem and the index into VirtualEnv.Objects of an entity.
    /// </summary>
    public class FieldObject
    {
        public FieldObjectType ObjType;
        public int ObjID;
        public float CX, CY, CV, rX, Rot, rZ;
        public Guid MyID = Guid.NewGuid();
    }

    /// <summary>
    /// A scene object's description: its mesh file in the map's Entity folder and the game seconds
    /// between which it is shown (0 and 0: always).
    /// </summary>
    public class EnvObjDesp
    {
        public string FileName;
        public int AppearTime;
        public int DisappearTime;
    }

    /// <summary>One field's design: its size in metres (X wide, Y deep) and its objects.</summary>
    public class FieldWorld
    {
        public Vector2 Dimension = new Vector2(2.4f, 1.8f);
        public int MaxLoadGem = 6;
        public List<FieldObject> FieldObjects = new List<FieldObject>();
    }

    /// <summary>
    /// A map's Field.fd: the designs of both fields and the descriptions of the scene objects
    /// that their Entity objects place.
    /// </summary>
    public class VirtualEnv
    {
        public FieldWorld World1 = new FieldWorld();
        public FieldWorld World2 = new FieldWorld();
        public List<EnvObjDesp> Objects = new List<EnvObjDesp>();

        /// <summary>The mesh file name of the scene object with this ID.</summary>
        public string GetObjFN(int objID) { return Objects[objID].FileName; }

        public EnvObjDesp GetObjDesp(int objID) { return Objects[objID]; }
    }
}

using System;
using System.Collections.Generic;

namespace CS.Rescue.Map
{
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

    public class FieldObject
    {
        public FieldObjectType ObjType;
        public int ObjID;
        public float CX, CY, CV, rX, Rot, rZ;
        public Guid MyID = Guid.NewGuid();
    }

    public class EnvObjDesp
    {
        public string FileName;
        public int AppearTime;
        public int DisappearTime;
    }

    public class FieldWorld
    {
        public List<FieldObject> FieldObjects = new List<FieldObject>();
    }

    public class VirtualEnv
    {
        public FieldWorld World1 = new FieldWorld();
        public FieldWorld World2 = new FieldWorld();
        public List<EnvObjDesp> Objects = new List<EnvObjDesp>();
        public string GetObjFN(int objID) { return Objects[objID].FileName; }
        public EnvObjDesp GetObjDesp(int objID) { return Objects[objID]; }
    }
}

using System.Collections.Generic;

namespace CS.Base.RobotDesign
{
    public enum COMPONENT_ENUM
    {
        None = 0,
    }

    public class RE_Component
    {
        public COMPONENT_ENUM Component;
        public string Name1;
        public int Min, Max;
        public string PictureFile;
    }

    public class RE_Interface
    {
        public List<RE_Component> Components = new List<RE_Component>();
    }

    public static class DIY_Helper
    {
        public static RE_Component FindComponent(RE_Interface re_i, COMPONENT_ENUM component)
        {
            return re_i.Components.Find(c => c.Component == component);
        }
    }
}

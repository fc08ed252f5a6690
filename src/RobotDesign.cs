using System;
using System.Collections.Generic;
using System.IO;
using CS.Base.Doc;

namespace CS.Base.RobotDesign
{
    /// <summary>
    /// The parts a robot design can hold. Values 25 to 52 are the sensors: the sensor panel and
    /// the robot's data array list the design's sensors in the order of these values.
    /// </summary>
    public enum COMPONENT_ENUM
    {
        None = 0,

        /// <summary>Distance to the nearest obstacle or field edge along the beam, in cm.</summary>
        US_Front = 25,
        US_Left = 26,
        US_Right = 27,

        /// <summary>The floor colour under the left and right colour sensors, 0 to 255.</summary>
        CS_Left_R = 28,
        CS_Left_G = 29,
        CS_Left_B = 30,
        CS_Right_R = 31,
        CS_Right_G = 32,
        CS_Right_B = 33,

        /// <summary>The robot's position in the AI's coordinates (cm); 0 while it is unknown.</summary>
        Position_X = 47,
        Position_Y = 48,
        /// <summary>The number of super objects announced to the robot.</summary>
        SuperObj_Num = 49,
        /// <summary>The heading in degrees, 0 to 359, counter-clockwise seen from above.</summary>
        Compass = 50,
        /// <summary>The gems the robot has collected since its last deposit.</summary>
        LoadedObjects = 51,
    }

    public class RE_Component
    {
        public COMPONENT_ENUM Component;
        /// <summary>The name the sensor panel shows.</summary>
        public string Name1;
        /// <summary>The range of the component's value.</summary>
        public int Min, Max;
        /// <summary>The component's picture; a relative path is taken from the design file's folder.</summary>
        public string PictureFile;
    }

    /// <summary>
    /// A robot design. A design file (*.rdi) is this class as XML.
    /// </summary>
    public class RE_Interface
    {
        public List<RE_Component> Components = new List<RE_Component>();

        /// <summary>
        /// Reads the design file; a missing or unreadable file gives a design without components.
        /// </summary>
        public static RE_Interface Load(string rdiFile)
        {
            if (string.IsNullOrEmpty(rdiFile)) return new RE_Interface();
            string path = CSF.NativePath(rdiFile);
            if (!File.Exists(path)) return new RE_Interface();
            try
            {
                RE_Interface design = ObjectXMLSerializer<RE_Interface>.Load(path);
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                foreach (RE_Component comp in design.Components)
                {
                    if (string.IsNullOrEmpty(comp.PictureFile)) continue;
                    string picture = CSF.NativePath(comp.PictureFile);
                    comp.PictureFile = Path.IsPathRooted(picture) ? picture : Path.Combine(dir, picture);
                }
                return design;
            }
            catch (InvalidOperationException)
            {
                return new RE_Interface();
            }
        }

        /// <summary>
        /// The design's sensors (values 25 to 52) in the order of their values, as the sensor
        /// panel lists them.
        /// </summary>
        public List<RE_Component> GetSensors()
        {
            List<RE_Component> sensors = new List<RE_Component>();
            for (int i = 25; i < 53; i++)
            {
                RE_Component comp = DIY_Helper.FindComponent(this, (COMPONENT_ENUM)i);
                if (comp != null) sensors.Add(comp);
            }
            return sensors;
        }
    }

    public static class DIY_Helper
    {
        /// <summary>The design's first component of this kind, or null.</summary>
        public static RE_Component FindComponent(RE_Interface re_i, COMPONENT_ENUM component)
        {
            return re_i.Components.Find(c => c.Component == component);
        }
    }
}

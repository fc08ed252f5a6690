using System.Collections.Generic;

namespace CS.Base.ZigbeeCOM
{
    public static class COMPortInfo
    {
        public static void Update_COMPortsInfo() { }
        public static List<string> GetUSBComPort() { return new List<string>(); }
    }

    public static class ZigBeeCom
    {
        public static int DetectUnplug() { return 0; }
    }
}

namespace CS.Rescue.Map
{
    public class ObjToBMP
    {
        public void SaveObstacleBMP(string entityDir, VirtualEnv ve, string bmpA, string bmpB) { }
    }
}

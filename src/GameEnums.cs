namespace CS.Rescue
{
    public enum GameState
    {
        Ready,
        World1,
        World2,
        Pause,
        GameEnd,
    }

    public enum GameWorld
    {
        World1,
        World2,
    }

    /// <summary>
    /// The rules index arrays with these values and compare them with 0 and 1.
    /// </summary>
    public enum RobotID
    {
        Blue1 = 0,
        Red1 = 1,
    }
}

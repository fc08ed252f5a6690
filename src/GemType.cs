namespace CS.Rescue.Lib
{
    /// <summary>
    /// GameRobot.GetSuperGem counts the loaded gems in eight slots by these values. A super gem
    /// that a deposit creates is one of the special objects: Blue's are Platinum (one set) and
    /// Diamond (two sets), Red's are Silver (one set) and Gold (two sets).
    /// </summary>
    public enum GemType
    {
        RedGem = 0,
        GreenGem = 1,
        BlueGem = 2,
        Super1Gem = 3,
        Super2Gem = 4,
        Super3Gem = 5,
        Super4Gem = 6,
        Platinum = Super1Gem,
        Silver = Super2Gem,
        Diamond = Super3Gem,
        Gold = Super4Gem,
    }
}

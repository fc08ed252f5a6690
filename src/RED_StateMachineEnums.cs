namespace RED_StateMachine
{
    public enum CSCategory
    {
        Primary,
        Entry,
        Advanced,
        Professional,
        Developer,
        AI,
        Competition,
        BNR,
        PRI,
        SEC,
        eTeacher,
    }

    public enum MapVersion
    {
        Bath,
        P2016,
    }

    /// <summary>DIY is the standard robot; BNR is the Bot'n Roll robot that AddCsBot_BNR_* creates.</summary>
    public enum CsBotType
    {
        DIY,
        BNR,
    }

    public enum RSUserType
    {
        Developer,
        Player,
        Professional,
    }
}

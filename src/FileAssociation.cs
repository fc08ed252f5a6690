namespace CS.Base.Doc
{
    public static class FileAssociation
    {
        public static bool IsAssociated(string extension) { return false; }
    }
}

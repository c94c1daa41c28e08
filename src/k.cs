/// <summary>
/// Named strings that the code reads by member: command names and storage keys. Each stands as a
/// stable token made of its own path.
/// </summary>
public static class k
{
    public static class chj
    {
        public const string bah = "k.chj.bah";
        public const string bap = "k.chj.bap";

        public static class bat
        {
            public const string baq = "k.chj.bat.baq";
        }
    }
}

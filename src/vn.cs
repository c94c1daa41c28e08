/// <summary>
/// The client's own settings and facts about this build.
/// </summary>
public static class vn
{
    /// <summary>The version of this build of the client.</summary>
    public static string BuildVersion
    {
        get { return typeof(vn).Assembly.GetName().Version.ToString(3); }
    }
}

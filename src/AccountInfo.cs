/// <summary>
/// The account facts of the session reply, kept in Current; its other members come with the jobs that
/// use them.
/// </summary>
public sealed class AccountInfo
{
    public static AccountInfo Current;

    /// <summary>The page where this client's newer build is downloaded.</summary>
    [Column("A")]
    public string DownloadUrl;
}

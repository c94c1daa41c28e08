using Mineria.Data;
using ServiceHub.Model;

/// <summary>
/// A message of the player's mail: one received from sender, or one the player sent (IsSent) to sender.
/// </summary>
public sealed class MessageEntry : ObservableEntity
{
    public long id;
    public LordInfo sender;
    public string title;
    public string text;
    public System.DateTime postTime;
    public bool IsSent;
    /// <summary>The language a translation request asks for.</summary>
    public string language;
    /// <summary>The title in the language of the last translation.</summary>
    public string TitlePreview;
    private bool isRead;
    private bool isStarred;
    private string translationText;

    public bool IsRead
    {
        get { return isRead; }
        set { _SetProperty(ref isRead, value); }
    }

    public bool IsStarred
    {
        get { return isStarred; }
        set { _SetProperty(ref isStarred, value); }
    }

    public string translation
    {
        get { return translationText; }
        set { _SetProperty(ref translationText, value); }
    }
}

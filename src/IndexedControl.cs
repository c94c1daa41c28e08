using Mineria.GUI;

public sealed class IndexedControl : UIControl
{
    /// <summary>
    /// Binds a control to the "_GuildHottimeCamp" UI, and GetPanelIndex returns the integer given
    /// at construction.
    /// </summary>
    public IndexedControl(UnityEngine.GameObject ui, int hotFlags) : base("_GuildHottimeCamp", ui)
    {
        _hotFlags = hotFlags;
    }
    
    public int GetPanelIndex()
    {
        return _hotFlags;
    }
    
    private int _hotFlags;
}

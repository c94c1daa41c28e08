using Mineria.GUI;

/// <summary>
/// A dialog whose pages are controls of their own, each given the dialog.
/// </summary>
public abstract class ViewContext : UIDialog
{
    public void ShowPage(string page)
    {
        foreach (UnityEngine.Transform child in DialogObject.transform)
            child.gameObject.SetActive(child.name == page);
    }
}

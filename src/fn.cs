using Mineria.GUI;

/// <summary>
/// A dialog with a title and a confirm button, which stays hidden until the dialog shows it.
/// </summary>
public class fn : UIDialog
{
    protected UIWidget cto;

    private void _InitializeDialog()
    {
        cto = DialogObject.GetChild<UIWidget>("Confirm");
        cto.gameObject.SetActive(false);
    }

    protected void cts(string title)
    {
        DialogObject.GetChild<UILabel>("Title").text = title;
    }
}

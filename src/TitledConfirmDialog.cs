using Mineria.GUI;

/// <summary>
/// A dialog with a title and a confirm button, which stays hidden until the dialog shows it.
/// </summary>
public class TitledConfirmDialog : UIDialog
{
    protected UIWidget confirmButton;

    private void _InitializeDialog()
    {
        confirmButton = DialogObject.GetChild<UIWidget>("Confirm");
        confirmButton.gameObject.SetActive(false);
    }

    protected void SetTitle(string title)
    {
        DialogObject.GetChild<UILabel>("Title").text = title;
    }
}

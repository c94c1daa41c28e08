using Mineria.GUI;

/// <summary>
/// A dialog whose pages are controls of their own, each given the dialog.
/// </summary>
public abstract class ViewContext : UIDialog
{
}

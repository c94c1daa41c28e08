using Mineria.GUI;

/// <summary>
/// The busy mark over the screen while a request is answered: whoever takes it closes it with the reply.
/// </summary>
public sealed class Account : UIDialog
{
    private Account()
    {
        _backgroundMode = BackgroundMode.Blocked;
        _fullScreenEffect = FullScreenEffect.Disabled;
    }

    /// <summary>
    /// The busy mark shown, shown now if none is.
    /// </summary>
    public static Account GetCurrent()
    {
        return (Account)GetFirstDialogOfType(typeof(Account)) ?? CreateDialog<Account>(DialogHelper.GetRootObject(), "Dialog/Busy");
    }
}

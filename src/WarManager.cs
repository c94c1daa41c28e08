using System;

/// <summary>
/// Tells the player about failed server actions: Net_PlayErrorSE shows the error code's text.
/// </summary>
public static class WarManager
{
    public static readonly Action<int> Net_PlayErrorSE = code => MessageBox2.ShowBriefly((ServerErrorCode)code);
}

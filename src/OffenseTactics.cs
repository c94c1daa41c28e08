using Mineria.GUI;
using ServiceHub.Model;
using UnityEngine;

/// <summary>
/// Opens the player's offense tactics: the first talent of the player's hero, as the HUD's TalentBonus does.
/// </summary>
public static class OffenseTactics
{
    public static void Open(IHostingDialog host, LordInfo lord)
    {
        BonusDialog.Open(new Rect(Screen.width / 2f, Screen.height / 2f, 0f, 0f), PlayerState.Current.MainHero.Units[0], host.Dialog.LightDismissLayer);
    }
}

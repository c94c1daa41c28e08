/*
 * Shows a quick-jump dialog with inputs for continent number, X and Y. The X and Y text is saved
 * in PlayerPrefs when the dialog is destroyed and restored when it opens. Apply either centres the
 * main scene on a matching continent point or shows an error message.
 */
using Mineria.GUI;
using ServiceHub.Scene;
using UnityEngine;

public sealed class TeleportDialog : UIDialog
{
	private UIInput continentInput;
	private UIInput xInput;
	private UIInput yInput;

	public TeleportDialog()
	{
	}
	protected void _InitializeDialog(Continent continent)
	{
		_backgroundMode = UIDialog.BackgroundMode.LightDismiss;
		_fullScreenEffect = UIDialog.FullScreenEffect.Disabled;
		_position = UIDialog.DefaultPosition.Upper;
		continentInput = MineriaExtensions.GetChild<UIInput>(DialogObject, "Input_Continent");
		xInput = MineriaExtensions.GetChild<UIInput>(DialogObject, "Input_LocationX");
		yInput = MineriaExtensions.GetChild<UIInput>(DialogObject, "Input_LocationY");
		// Restores the X and Y text saved by _DestroyDialog. It is empty the first time. The
		// continent field always starts at the given continent's number.
		xInput.value = PlayerPrefs.GetString("UI_MapJump_X", string.Empty);
		yInput.value = PlayerPrefs.GetString("UI_MapJump_Y", string.Empty);
		continentInput.value = continent.Number.ToString();
		MineriaExtensions.GetEventListener(DialogObject, "Button_Apply").onClick = Go;
	}
	protected override void _DestroyDialog()
	{
		// Saves the raw text even when it is not a valid number, so the next dialog shows it
		// unchanged.
		PlayerPrefs.SetString("UI_MapJump_X", xInput.value);
		PlayerPrefs.SetString("UI_MapJump_Y", yInput.value);
		PlayerPrefs.Save();
		base._DestroyDialog();
	}
	public static TeleportDialog CreateTeleportDialog(Continent continent)
	{
		return UIDialog.CreateDialog<TeleportDialog>(DialogHelper.GetRootObject(), "T_QuickJumpPopup", continent);
	}
	private void Go(GameObject listener)
	{
		// All three fields must parse. The jump goes to the first non-system continent whose Number
		// matches and whose bounds hold the point, so a width of 1200 accepts X from 0 to 1199.
		if (int.TryParse(xInput.value, out var result) && int.TryParse(yInput.value, out var result2) && int.TryParse(continentInput.value, out var result3))
		{
			for (int i = 0; i < BundleOffer.Current.Continents.Length; i++)
			{
				if (!BundleOffer.Current.Continents[i].IsSystem && BundleOffer.Current.Continents[i].Number == result3 && result >= 0 && result < BundleOffer.Current.Continents[i].ContinentWidth && result2 >= 0 && result2 < BundleOffer.Current.Continents[i].ContinentHeight)
				{
					MainScene.CenterOn(BundleOffer.Current.Continents[i], new Vector2(result, result2));
					return;
				}
			}
		}
		// Reached when a field fails to parse or no continent matches. A successful jump returns
		// before this line.
		MessageBox2.ShowUntilTapped(Localization.Get("S_05_008_003"));
	}
}

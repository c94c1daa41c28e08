/// <summary>
/// Shows three tier buttons, each of which trains the given troops into tier 0, 1 or 2. If that
/// tier already holds troops, the player is asked to confirm first. Training sends the request,
/// stores the troops for that tier locally and shows a brief success message with the tier numbered
/// from 1. The dialog closes as soon as a button is clicked, even while the confirmation is still
/// open.
/// </summary>
public sealed class TroopDeployDialog : ButtonDialog
{
	/// <summary>
	/// Setup callbacks are cached in static fields on first use and shared by every instance, which
	/// works because they call only static label setters.
	/// </summary>
	private static Callback<UnityEngine.GameObject> BACK_LIST_ITEM_GROUP;

	private static Callback<UnityEngine.GameObject> FORE_LIST_ITEM_GROUP;

	private static Callback<UnityEngine.GameObject> TIER_LIST_ITEM_GROUP;

	// Constructor
	public TroopDeployDialog()
	{
	}

	// Initializes the UI with the specified arguments
	protected void _InitializeDialog(UnityEngine.Rect bounds, ServiceHub.Model.Troop[] troops)
	{
		_backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
		_fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
		_animation = Mineria.GUI.UIDialog.AnimationType.Expand;
		var prefab = DialogObject;
		var buttons = new ButtonDialog.ButtonEntry[] {
			new ButtonDialog.ButtonEntry()
			{
				// All three buttons share this text key and differ only in the index passed to
				// _trainTroops and the Setup that writes the tier label.
				TextKey = "Dialog/Hostility/Item/TroopStationTierButton",
				Clicked = () => { _trainTroops(0, troops); },
				Setup = BACK_LIST_ITEM_GROUP ?? (BACK_LIST_ITEM_GROUP = (b) => { _setTierItem1(b); })
			},
			new ButtonDialog.ButtonEntry()
			{
				TextKey = "Dialog/Hostility/Item/TroopStationTierButton",
				Clicked = () => { _trainTroops(1, troops); },
				Setup = FORE_LIST_ITEM_GROUP ?? (FORE_LIST_ITEM_GROUP = (f) => { _setTierItem2(f); })
			},
			new ButtonDialog.ButtonEntry()
			{
				TextKey = "Dialog/Hostility/Item/TroopStationTierButton",
				Clicked = () => { _trainTroops(2, troops); },
				Setup = TIER_LIST_ITEM_GROUP ?? (TIER_LIST_ITEM_GROUP = (l) => { _setTierItem3(l); })
			},
		};
		var contents = ButtonDialog.CreateButtons(prefab, buttons);
		SetTitle(Localization.Get("Training_Station_Choose_Tier"));
		PlaceButtons(bounds, contents, 16.0f, 12.0f, 20.0f, 6.0f, ButtonDialog.ButtonLayout.Below);
	}

	// Trains the specified troops in the specified barracks
	private void _trainTroops(int barracks, ServiceHub.Model.Troop[] troops)
		{
			// A non-null result means the tier already holds troops, which training would replace,
			// so the player confirms first.
			if (PlayerState.Current.GetTierTroops(barracks) != null)
			{
				ConfirmDialog2.Open(Localization.Get("Educate_Barracks"), Localization.Format("Will_Erase_Items_Barracks_X", barracks + 1)).SetCallback((i) =>
				{
					// Training runs only when the callback reports 0, and any other result leaves
					// the tier unchanged.
					if (i == 0)
					{
						_trainTroopsInBarracks(barracks, troops);
					}
				});
			}
			else
			{
				_trainTroopsInBarracks(barracks, troops);
			}
			// Runs right after the confirmation opens, so the dialog is gone before the player
			// answers; the lambda still holds barracks and troops.
			CloseDialog();
		}

	// Trains the specified troops in the barracks
	private void _trainTroopsInBarracks(int barracks, ServiceHub.Model.Troop[] troops)
		{
			new BattleRequest().Send(new BattleRequestPayload
			{
				BarracksTier = barracks,
				lal = troops
			});
			// Local state is updated straight after sending, without waiting for a response.
			PlayerState.Current.SetTierTroops(barracks, ServiceHub.Model.Troop.CopyTroops(troops).ToArray());
			// Tiers are indexed from 0 but shown from 1, so index 2 is shown as tier 3.
			MessageBox2.ShowBriefly(Localization.Format("Dialog_TroopTraining_TierX_Success", barracks + 1));
		}

	// Factory method for building the dialog
	public static TroopDeployDialog Open(UnityEngine.Rect bounds, ServiceHub.Model.Troop[] troops)
		{
			return Mineria.GUI.UIDialog.CreateDialog<TroopDeployDialog>(DialogHelper.GetRootObject(), "Dialog/Training_Station", bounds, troops);
		}

	// Sets the label of the first tier button
	private static void _setTierItem1(UnityEngine.GameObject prefab) 
	{
		var label = prefab.GetChild<UILabel>("Text");
		label.text = Localization.Format("Tier_X", 1);
	}

	// Sets the label of the second tier button
	private static void _setTierItem2(UnityEngine.GameObject prefab)
	{
		var label = prefab.GetChild<UILabel>("Text");
		label.text = Localization.Format("Tier_X", 2);
	}

	// Sets the label of the third tier button
	private static void _setTierItem3(UnityEngine.GameObject prefab)
	{
		var label = prefab.GetChild<UILabel>("Text");
		label.text = Localization.Format("Tier_X", 3);
	}

}

public sealed partial class ConfirmActionDialog : ButtonDialog
{
	// Stores the player state
	private PlayerState _data;

	// Constructor
	public ConfirmActionDialog()
	{
	}

	// Initializes the UI with the specified dialog object
	protected void _InitializeDialog(UnityEngine.Rect bounds, PlayerState data)
	{
		_backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
		_fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
		// Kept so the confirmation callback can read PlayerId after the dialog's setup has finished.
		_data = data;
		var buttons = new ButtonDialog.ButtonEntry[]{
			new ButtonDialog.ButtonEntry()
			{
				TextKey = "Dialog/Hostility/Item/ButtonImageBordered",
				Clicked = _disbandTroops
			},
		};
		SetTitle(Localization.Get("Military_Lord_Title"));
		PlaceButtons(bounds, ButtonDialog.CreateButtons(DialogObject, buttons), 16.0f, 12.0f, 20.0f, 6.0f, ButtonDialog.ButtonLayout.Above);
	}

	// Asks for confirmation before sending the request
	private void _disbandTroops()
	{
		// The method group resolves to the int overload by signature: the button calls the
		// parameterless one, and the confirmation calls back with the chosen index.
		ConfirmDialog2.Open(Localization.Get("Army_Disband_Confirmation"), Localization.Get("Disband_Troops_Warning")).SetCallback(_disbandTroops);
	}

	// Factory method for building the dialog
	public static ConfirmActionDialog Open(UnityEngine.Rect bounds, PlayerState data)
	{
		return Mineria.GUI.UIDialog.CreateDialog<ConfirmActionDialog>(DialogHelper.GetRootObject(), "Dialog/Training_Station", bounds, data);
	}

	// Sends the request once the player has confirmed
	private void _disbandTroops(int result)
	{
		// Only choice 0 sends the request.
		if (result == 0)
		{
			// Read before sending so the response is handled with the account that was active when
			// the request went out.
			var account = Account.GetCurrent();
			var handler = new ProfileQuery().Send(new MoveRequest
			{
				PlayerId = _data.PlayerId,
				DeviceId = ScreenInfo.GetDeviceId(),
				mpo = DeviceInfo.Capture()
			});
			// The callback is combined with those already registered rather than replacing them.
			handler.SetCallback(handler.GetCallback() + new CommandBase<MoveRequest, MoveResponse>.Callback((response, connection) =>
			{
				_onDisbandResponse(account, response);
			}));
		}
	}

}

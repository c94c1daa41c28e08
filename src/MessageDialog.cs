/*
 * Shows one message in a centred popup that closes on a tap outside it. Initialization marks the
 * message read, binds click handlers to a per-dialog context, and draws sender, elapsed time,
 * title, body, link, favourite and star states. The view redraws whenever the message raises
 * PropertyChanged; that handler is removed in _DestroyDialog. A translation icon toggles between
 * original and translated text. If the translated text is empty and translation is enabled, the
 * icon sends a translation request for the message id and current language.
 */
using UnityEngine;
using Mineria.GUI;

public sealed partial class MessageDialog : UIDialog
{
	//data
	private MessageEntry _message;
	private bool _showTranslation;
	private UISprite _favIcon;
	private UISprite _favTitleIcon;
	private UISprite _translationIcon;
	private LordEntryView _fromBlazon;
	/// <summary>
	/// May be absent from the prefab, so every use checks it for null.
	/// </summary>
	private UIPrefabLoader _authorHead; // optional
	private UILabel _actionTime;
	private UILabel _scriptTitle;
	private UILabel _scriptBrief;

	//constructor
	public MessageDialog()
	{
	}

	//private
	protected void _InitializeDialog(MessageEntry message)
	{
		// Click handlers are bound to this context, which holds the message and this dialog.
		var context = new MessageContext();
		context.Message = message;
		context.Owner = this;

		_backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
		_fullScreenEffect = FullScreenEffect.Disabled;

		LayoutManager.StaticPositionInCenter(DialogObject);

		_message = context.Message;
		// IsRead is set before the handler is attached, so any notification it raises does not
		// reach _UpdateView.
		_message.IsRead = true;
		_message.PropertyChanged += this._OnMessagePropertyChanged;

		// Translation mode starts on only when the message already carries translated text.
		_showTranslation = !string.IsNullOrEmpty(_message.translation);

		_actionTime = MineriaExtensions.GetChild<UILabel>(DialogObject, MessageFactory.LookupString(1648972595), MessageFactory.LookupString(1648912465));
		_scriptTitle = MineriaExtensions.GetChild<UILabel>(DialogObject, MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648886201));
		_scriptBrief = MineriaExtensions.GetChild<UILabel>(DialogObject, MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648918057));
		// Left-aligns the body by half its width, with y from screen height; a 1080-high screen
		// gives (1080 - 640) / 2 - 66 = 154.
		_scriptBrief.transform.localPosition = new Vector3(_scriptBrief.width / -2, (ScreenInfo.GetSize().y - 640) / 2 - 66, 0);

		_favIcon = MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648937079));
		_favTitleIcon = MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648937079), MessageFactory.LookupString(1648936524));
		_translationIcon = MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648898407));

		_fromBlazon = new LordEntryView(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648972595), MessageFactory.LookupString(1648894841)));
		_authorHead = MineriaExtensions.GetChild<UIPrefabLoader>(DialogObject, MessageFactory.LookupString(1648972595), MessageFactory.LookupString(1648894827));

		if (_authorHead != null)
		{
			MineriaExtensions.GetEventListener(_authorHead).onClick = context.OnHeadClick;
		}

		MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648947693))).onClick = context.OnTextClick;
		MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648940215))).onClick = context.OnButtonClick;
		MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648937079))).onClick = context.OnFavouriteClick;
		MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648972578))).onClick = context.OnFirstButtonClick;
		MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648937079))).onClick = context.OnFavouriteButtonClick;
		MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648936530))).onClick = context.OnLinksClick;
		MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648972590))).onClick = context.OnStarClick;
		// For system senders, three button sprites in the same container get one shared sprite,
		// and the favourite icon beside the title is hidden.
		if (_message.sender.IsSystemAccount)
		{
			MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648972578)).spriteName = MessageFactory.LookupString(1648886043);
			MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648937079)).spriteName = MessageFactory.LookupString(1648886043);
			MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648972590)).spriteName = MessageFactory.LookupString(1648886043);
			MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648937079)).SetActive(false);
		}

		MineriaExtensions.GetEventListener(MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648972506))).onClick = context.OnLastButtonClick;

		if (_translationIcon != null)
		{
			// With translation disabled, the icon is only greyed; it stays clickable, and
			// _OnTranslationContent then reverts the toggle.
			if (ConfigData.Current.DisableTranslation)
			{
				MineriaExtensions.Grayscale(_translationIcon.gameObject, true);
			}
			MineriaExtensions.GetEventListener(_translationIcon).onClick = _OnTranslationContent;
		}

		// The star state is set once here; _UpdateView does not refresh it.
		_UpdateStarButton();
		_UpdateView();
	}

	//inherited
	protected override void _DestroyDialog()
	{
		_message.PropertyChanged -= this._OnMessagePropertyChanged;
		base._DestroyDialog();
	}

	//private
	private void _OnTranslationContent(GameObject uo)
	{
		// The flag is flipped first; the branches below may revert it or just redraw.
		_showTranslation = !_showTranslation;

		// A request is sent only when switching on with no translated text. Switching off, or
		// switching on with existing text, only redraws.
		if (_showTranslation && string.IsNullOrEmpty(_message.translation))
		{
			if (!ConfigData.Current.DisableTranslation)
			{
				var context = new TranslationContext();
				context.Owner = this;
				context.TranslationDialog = Account.GetCurrent();
				// A UILocalize key is set on a child of the object from Account.GetCurrent before
				// the request goes out.
				MineriaExtensions.GetChild<UILocalize>(context.TranslationDialog.DialogObject, MessageFactory.LookupString(1648886201)).key = MessageFactory.LookupString(1648972489);
				// The request carries only the message id and the current language; the reply goes
				// to the context's OnTranslated.
				new TranslationCommand()
				.Send(
					new TranslationRequest {
						message = new MessageEntry {
							id = _message.id,
							language = LocalizationLanguage.CurrentLanguage
						}
					})
				.SetCallback(context.OnTranslated);
			}
			else
			{
				// Translation is disabled, so the flag goes back to false and the icon and text
				// stay on the original.
				_showTranslation = false;
				_UpdateView();
			}
		}
		else
		{
			_UpdateView();
		}
	}
	
	//private
	private void _UpdateStarButton()
	{
		// Star sprites depend on whether the sender's user id is in the player's favourites, not
		// on the message's own star flag.
		if (PlayerState.Current.IsFavourite(_message.sender.UserID))
		{
			MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648972590)).spriteName = MessageFactory.LookupString(1648886079);
			MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648972590), MessageFactory.LookupString(1648936524)).spriteName = MessageFactory.LookupString(1648942597);
		}
		else
		{
			MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648972590)).spriteName = MessageFactory.LookupString(1648885969);
			MineriaExtensions.GetChild<UISprite>(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648972590), MessageFactory.LookupString(1648936524)).spriteName = MessageFactory.LookupString(1648944182);
		}
	}
	
	//private
	private void _OnMessagePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		_UpdateView();
	}
	
	//private
	private void _UpdateView()
	{
		// The sender is passed to SetLord without the null check used just below.
		_fromBlazon.SetLord(_message.sender);

        if (_authorHead != null && _message.sender != null)
        {
            _authorHead.Prefab = _message.sender.PortraitPrefab;
        }
        
        // Elapsed time is the server clock minus the message's post time, formatted into a
        // localized template.
        _actionTime.text = string.Format(Localization.Get(MessageFactory.LookupString(1648894571)), TimeFormatter.FormatElapsed(ServerClock.GetTime() - _message.postTime));
		
		if (_showTranslation)
		{
			// In translated mode the title is TitlePreview; in original mode it is the raw title
			// cut to 40 characters.
			_scriptTitle.text = _message.TitlePreview;
			_scriptBrief.text = MapLocationLink.ReplaceLinks(_message.translation);
		}
		else
		{
			_scriptTitle.text = MineriaExtensions.LimitLengthTo(_message.title, 40);
			_scriptBrief.text = MapLocationLink.ReplaceLinks(_message.text);
		}
		
		// The links button depends on links in the original text, whichever text is shown.
		if (MapLocationLink.ParseAllLinks(_message.text).Count > 0)
		{
			MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648936530)).SetActive(true);
		}
		else
		{
			MineriaExtensions.GetChild(DialogObject, MessageFactory.LookupString(1648890463), MessageFactory.LookupString(1648936530)).SetActive(false);
		}
		
		// Both favourite sprites follow the message's IsStarred flag.
		_favIcon.spriteName = (_message.IsStarred ? MessageFactory.LookupString(1648936970) : MessageFactory.LookupString(1648936993));
		_favTitleIcon.spriteName = (_message.IsStarred ? MessageFactory.LookupString(1648936970) : MessageFactory.LookupString(1648936993));

		if (_translationIcon != null)
		{
			_translationIcon.spriteName = (_showTranslation ? MessageFactory.LookupString(1648969046) : MessageFactory.LookupString(1648886079));
		}
	}

	//static
	public static MessageDialog Open(MessageEntry message)
	{
		GameObject root = DialogHelper.GetRootObject();
		// Sent messages use a different prefab path from received ones.
		string path = message.IsSent ? MessageFactory.LookupString(1648972542) : MessageFactory.LookupString(1648972446);
		return UIDialog.CreateDialog<MessageDialog>(root, path, message);
	}

	//closure
	private sealed partial class MessageContext
	{
		internal MessageEntry Message;
		internal MessageDialog Owner;
	}

	//closure
	private sealed partial class TranslationContext
	{
		internal Account TranslationDialog;
		internal MessageDialog Owner;
	}
}

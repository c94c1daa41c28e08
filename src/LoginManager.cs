/*
 * Runs the client's login sequence as a chain of server commands and callbacks. BeginLogin
 * registers the session connection with addresses ordered by last use and sends the session
 * request; a good reply stores account data and bundles, picks a default continent, registers the
 * continent connections and push handlers, then defers the game data request. The game data reply
 * replaces the cached tables, checks continent maintenance and ends with a login for an existing
 * player, or else with account creation or a tutorial session depending on the flag given to
 * BeginLogin. Each step reports a progress pair and returns early once the manager is disposed;
 * sessionEvent tells listeners how the sequence ended.
 */
using Mineria.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using Mineria.Network;
using UnityEngine;

public sealed class LoginManager : DisposableObject
{
	/// <summary>
	/// Called with pairs such as (0.2, 0.4) and (1, 1), the second value never below the first.
	/// </summary>
	public delegate void ProgressHandler(float x, float y);

	/// <summary>
	/// Set by BeginLogin and read only in OnGameDataReceived, where it chooses RequestNewAccount
	/// over RequestTutorialSession.
	/// </summary>
	private bool createAccount;

	private DisposableEvent progressEvent = new DisposableEvent();

	/// <summary>
	/// Raised with true after an existing player logs in, and with false after a tutorial session
	/// or a new account starts.
	/// </summary>
	private DisposableEvent sessionEvent = new DisposableEvent();

	public LoginManager()
	{
	}

	public void AddProgressHandler(ProgressHandler handler)
	{
		this.progressEvent.Register(handler);
	}

	public void RemoveProgressHandler(ProgressHandler handler)
	{
		this.progressEvent.Unregister(handler);
	}

	public void AddSessionHandler(Callback<bool> handler)
	{
		this.sessionEvent.Register(handler);
	}

	public void RemoveSessionHandler(Callback<bool> handler)
	{
		this.sessionEvent.Unregister(handler);
	}

	/// <summary>
	/// Disposing the events drops their handlers; later callbacks also stop at their IsDisposed
	/// checks.
	/// </summary>
	protected override void _DisposeInternal()
	{
		this.sessionEvent.Dispose();
		this.progressEvent.Dispose();
	}

	public void BeginLogin(bool createNewAccount)
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.createAccount = createNewAccount;
		// The session connection gets the primary then the backup address, with whichever one last
		// succeeded moved to the front.
		PropertyChange.Register(MessageFactory.LookupString(1648953147), this.OrderByPreference(MessageFactory.LookupString(1648953147), new string[]
		{
			ServerAddress.GetPrimary(),
			ServerAddress.GetBackup()
		}));
		PropertyChange.SetCurrent(MessageFactory.LookupString(1648953147));
		// RequestSession is sent on whatever connection SetCurrent just made current.
		this.RequestSession();
	}

	private void SaveLastUsed(string key, string value)
	{
		// Written under a fixed prefix plus the connection name, the same key OrderByPreference
		// reads.
		PlayerPrefs.SetString(MessageFactory.LookupString(1648953133) + key, value);
	}

	/// <summary>
	/// Builds the list first followed by others, then applies the last-used ordering.
	/// </summary>
	private string[] OrderByPreference(string key, string first, string[] others)
	{
		List<string> list = new List<string>();
		list.Add(first);
		list.AddRange(others);
		return this.OrderByPreference(key, list.ToArray());
	}

	/// <summary>
	/// Moves the stored last-used value to the front and keeps the rest in order: options {A, B, C}
	/// with C saved give {C, A, B}. With no saved value the input array is returned unchanged; a
	/// saved value not among the options leaves the order as it was in a new copy.
	/// </summary>
	private string[] OrderByPreference(string key, string[] options)
	{
		string[] array = options;
		string @string = PlayerPrefs.GetString(MessageFactory.LookupString(1648953133) + key);
		if (!string.IsNullOrEmpty(@string))
		{
			List<string> list = new List<string>();
			list.AddRange(options);
			if (list.IndexOf(@string) >= 0)
			{
				list.Remove(@string);
				list.Insert(0, @string);
			}
			array = list.ToArray();
		}
		return array;
	}

	private void RequestSession()
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.progressEvent.Invoke(0.2f, 0.4f);
		SessionCommand command = new SessionCommand();
		BulkDataRequest request = new BulkDataRequest();
		// Several fields are null unless their condition holds, so the server can tell missing
		// values apart.
		request.DataPartA = ClientSettings.Platform;
		request.DataPartX = SystemInfo.operatingSystem;
		// The device description is sealed with ServerSeal before it is sent.
		request.DataPartY = ServerSeal.Seal<DeviceInfo>(DeviceInfo.Capture(), MessageFactory.LookupString(1648953105));
		request.DataPartB = ClientSettings.BuildVersion;
		request.DataPartC = Mineria.GUI.LocalizationLanguage.CurrentLanguage;
		request.DataPartAE = Application.identifier;
		// A tutorial player's PlayerId is not sent.
		request.DataPartD = (PlayerState.Current != null && !PlayerState.Current.Continent.IsTutorial) ? PlayerState.Current.PlayerId : null;
		// Cached versions are sent only when ClientSettings.IsVersionValid is true and the table exists;
		// otherwise null.
		request.DataPartF = (ClientSettings.IsVersionValid && BundleOffer.Current != null) ? BundleOffer.Current.Version : null;
		request.DataPartO = (ClientSettings.IsVersionValid && AchievementList.Current != null) ? AchievementList.Current.languageCode : null;
		command.Send(request).SetCallback(new CommandBase<BulkDataRequest, SessionResponse>.Callback(this.OnSessionReceived));
	}

	private void ApplyContinentPreferences()
	{
		if (this.IsDisposed)
		{
			return;
		}
		// Each non-system continent gets its own address first, then its other addresses,
		// reordered by that continent's last successful address.
		if (BundleOffer.Current != null && BundleOffer.Current.Continents != null)
		{
			foreach (Continent continent in BundleOffer.Current.Continents)
			{
				if (continent != null && !continent.IsSystem)
				{
					PropertyChange.Register(continent.Code, this.OrderByPreference(continent.Code, continent.Address, continent.OtherAddresses));
				}
			}
		}
		// A player on a tutorial continent, or no player, uses BundleOffer.Current.Default, which
		// SelectDefaultContinent must set beforehand.
		if (PlayerState.Current != null && PlayerState.Current.Continent != null && !PlayerState.Current.Continent.IsTutorial)
		{
			PropertyChange.SetCurrent(PlayerState.Current.Continent.Code);
		}
		else
		{
			PropertyChange.SetCurrent(BundleOffer.Current.Default.Code);
		}
	}

	private void SelectDefaultContinent()
	{
		if (this.IsDisposed)
		{
			return;
		}
		if (PlayerState.Current == null)
		{
			// Only a client with no player state picks the default continent, using ClientSettings.SuggestedContinent.
			BundleOffer.Current.Default = BundleOffer.Current.FindByCode(ClientSettings.SuggestedContinent);
		}
		// Runs for both new and existing players; only the default-continent choice differs.
		this.InitializeSession();
	}

	public static void ShowMaintenanceNotice(Continent continent)
	{
		// Places the popup 20 units plus the label's height below "LabelMOTD"; a label at y 100
		// with height 30 puts it at y 50, and with no label it stays at (0, 200, 0).
		Vector3 position = new Vector3(0f, 200f, 0f);
		UIWidget label = MineriaExtensions.GetChild<UIWidget>(DialogHelper.GetRootObject(), "LabelMOTD");
		if (label != null)
		{
			position = label.transform.localPosition + new Vector3(0f, (float)(-20 - label.height), 0f);
		}
		MaintenanceNoticePopup.Show(continent, position, false);
	}

	private void InitializeSession()
	{
		if (this.IsDisposed)
		{
			return;
		}
		// Continent registration must come before the handlers, since GetCurrent then returns the
		// continent connection SetCurrent chose.
		PropertyChange.SetKeepOpen(true);
		this.ApplyContinentPreferences();
		// Each handler id is registered with a factory that builds a new notifier instance on
		// every call.
		PropertyChange.GetCurrent().RegisterHandler(-4, CreateBattleSceneNotifier);
		PropertyChange.GetCurrent().RegisterHandler(-3, CreatePanelSyncHandler);
		PropertyChange.GetCurrent().RegisterHandler(-1, CreateSplashRedirect);
		PropertyChange.GetCurrent().RegisterHandler(700, CreateHandler700);
		PropertyChange.GetCurrent().RegisterHandler(701, CreateHandler701);
		PropertyChange.GetCurrent().RegisterHandler(702, CreateHandler702);
		PropertyChange.GetCurrent().RegisterHandler(703, CreateHandler703);
		PropertyChange.GetCurrent().RegisterHandler(704, CreateHandler704);
		PropertyChange.GetCurrent().RegisterHandler(705, CreateHandler705);
		PropertyChange.GetCurrent().RegisterHandler(706, CreateHandler706);
		this.progressEvent.Invoke(0.4f, 0.5f);
		// The game data request is deferred twice, through NextFrame.Run and then AfterReplies.Run.
		NextFrame.Run(new Action(this.ScheduleGameDataRequest));
	}

	private void RequestTutorialSession()
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.progressEvent.Invoke(0.7f, 1f);
		// The stored flag under that PlayerPrefs key is sent, defaulting to 0 when unset.
		new StartTutorialCommand().Send(new MoveRequest
		{
			mpm = PlayerPrefs.GetInt(MessageFactory.LookupString(1648918280), 0),
			DeviceId = ScreenInfo.GetDeviceId(),
			AdvertisingId = ScreenInfo.GetAdvertisingId(),
			mpo = DeviceInfo.Capture()
		}).SetCallback(new CommandBase<MoveRequest, MoveResponse>.Callback(this.OnTutorialSession));
	}

	private void RequestNewAccount()
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.progressEvent.Invoke(0.7f, 1f);
		// A new account uses the continent and faction suggested by the first session reply.
		new CreateAccountCommand().Send(new MoveRequest
		{
			Kingdom = ClientSettings.SuggestedContinent,
			DeviceId = ScreenInfo.GetDeviceId(),
			AdvertisingId = ScreenInfo.GetAdvertisingId(),
			mpm = ClientSettings.SuggestedFaction,
			mpo = DeviceInfo.Capture(),
			mpl = PlayerPrefs.GetInt(MessageFactory.LookupString(1648918280), 0),
			PushToken = ScreenInfo.GetPushToken()
		}).SetCallback(new CommandBase<MoveRequest, MoveResponse>.Callback(this.OnAccountCreated));
	}

	private void RequestLogin()
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.progressEvent.Invoke(0.7f, 1f);
		// Only reached from OnGameDataReceived when PlayerState.Current exists and is not on a
		// tutorial continent.
		new LoginCommand().Send(new MoveRequest
		{
			PlayerId = PlayerState.Current.PlayerId,
			DeviceId = ScreenInfo.GetDeviceId(),
			AdvertisingId = ScreenInfo.GetAdvertisingId(),
			mpo = DeviceInfo.Capture(),
			PushToken = ScreenInfo.GetPushToken()
		}).SetCallback(new CommandBase<MoveRequest, MoveResponse>.Callback(this.OnLoggedIn));
	}

	/// <summary>
	/// Pings the continent URL with PlayerId in the User-Agent header. The response is never read. An
	/// empty URL just yields once.
	/// </summary>
	private IEnumerator RequestContinentUrl(string url)
	{
		if (!string.IsNullOrEmpty(url))
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("User-Agent", ServerSeal.Seal<string>(PlayerState.Current.PlayerId, MessageFactory.LookupString(1648953105)));
			WWW request = new WWW(url, null, headers);
			yield return request;
		}
		else
		{
			yield return null;
		}
	}

	private void OnSessionReceived(SessionResponse response, PropertyChange connection)
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.progressEvent.Invoke(0.4f, 0.4f);
		// A successful reply needs no error and a non-null Account.
		if (response != null && response.Error == null && response.Account != null)
		{
			// The address is remembered only after success, so the next BeginLogin tries it first.
			this.SaveLastUsed(connection.GetName(), connection.GetAddress());
			AccountInfo.Current = response.Account;
			AchievementList.Current = response.Achievements;
			// ClientSettings.SuggestedContinent and ClientSettings.SuggestedFaction are filled only from the first session response that arrives while
			// SuggestedContinent is still empty.
			if (string.IsNullOrEmpty(ClientSettings.SuggestedContinent))
			{
				ClientSettings.SuggestedContinent = response.ServerMessage;
				ClientSettings.SuggestedFaction = response.Revision;
			}
			// Both Shop and Bundles are needed to continue; otherwise a version dialog opens whose
			// button calls OpenDownloadPage.
			if (response.Shop != null && response.Bundles != null)
			{
				BundleOffer.Current = response.Bundles;
				BundleOffer.Current.BuildIndex();
				this.SelectDefaultContinent();
			}
			else
			{
				ConfirmDialog2 content = ConfirmDialog2.Open(Localization.Get("service.ongfd"), ServerErrorText.Get(ServerErrorCode.ERROR_LOGIN_INVALID_VERSION), Localization.Get("lobbymain.Leaderboard.op"));
				content.SetCallback(new ConfirmDialog2.ButtonCallback(LoginManager.OpenDownloadPage));
			}
		}
		else if (connection.GetState() != WebSocketSharp.WebSocketState.Open)
		{
			SplashRedirect.ShowSplashMessage();
		}
		else
		{
			string text = Localization.Get("common.dlg.tvsgbe");
			string message;
			// Falls back to ERROR_UNKNOWN when there is no response or it carries no error.
			if (response != null && response.Error != null)
			{
				message = ServerErrorText.Get(response.Error);
			}
			else
			{
				message = ServerErrorText.Get(ServerErrorCode.ERROR_UNKNOWN);
			}
			MessageBox.Show(text, message, false, true);
		}
	}

	private static IChangeNotifier CreateBattleSceneNotifier()
	{
		return new BattleSceneNotifier();
	}

	private static IChangeNotifier CreatePanelSyncHandler()
	{
		return new PanelSyncHandler();
	}

	private static IChangeNotifier CreateSplashRedirect()
	{
		return new SplashRedirect();
	}

	private static IChangeNotifier CreateHandler700()
	{
		return new CityPushHandler();
	}

	private static IChangeNotifier CreateHandler701()
	{
		return new ArmiesPushHandler();
	}

	private static IChangeNotifier CreateHandler702()
	{
		return new Push702Handler();
	}

	private static IChangeNotifier CreateHandler703()
	{
		return new GuildPushHandler();
	}

	private static IChangeNotifier CreateHandler704()
	{
		return new Push704Handler();
	}

	private static IChangeNotifier CreateHandler705()
	{
		return new Push705Handler();
	}

	private static IChangeNotifier CreateHandler706()
	{
		return new ItemsPushHandler();
	}

	private void ScheduleGameDataRequest()
	{
		// Called a frame after InitializeSession, then AfterReplies.Run delays RequestGameData
		// further.
		AfterReplies.Run(new Action(this.RequestGameData));
	}

	private void OnTutorialSession(MoveResponse response, PropertyChange connection)
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.progressEvent.Invoke(1f, 1f);
		// On failure the error box reads response.Error.
		if (BaseResponse.SUCCESS(response))
		{
			// A tutorial player stays local: no device key is stored and sessionEvent fires with
			// false.
			if (response.Player.Continent.IsTutorial)
			{
				if (PlayerPrefs.GetInt(MessageFactory.LookupString(1648918280), 0) == 0)
				{
					// The flag is only raised from 0 to 1, never reset here.
					PlayerPrefs.SetInt(MessageFactory.LookupString(1648918280), 1);
				}
				PlayerState.Current = response.Player;
				PlayerState.Current.Faction = ClientSettings.SuggestedFaction;
				PlayerState.Current.Name = Localization.Get("lobbymain.Tutorial.ifvt");
				TutorialProgress.Start();
				// Every main-city building's LastHarvest restarts at the current server time.
				foreach (Building building in PlayerState.Current.MainCity.Buildings)
				{
					building.LastHarvest = ServerClock.GetTime();
				}
				this.sessionEvent.Invoke(false);
			}
			else
			{
				// The server answered with a non-tutorial player, so the device key is saved and
				// the splash scene's pon is called.
				PlayerState.Current = response.Player;
				ClientSettings.DeviceKey = response.DeviceKey;
				PropertyChange.GetCurrent().SetDeviceKey(response.DeviceKey);
				ServiceHub.Scene.SplashScene.pon();
			}
		}
		else
		{
			MessageBox.Show(Localization.Get("common.dlg.tvsgbe"), ServerErrorText.Get(response.Error), false, true);
		}
	}

	private void OnAccountCreated(MoveResponse response, PropertyChange connection)
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.progressEvent.Invoke(1f, 1f);
		if (BaseResponse.SUCCESS(response))
		{
			if (response.Player != null)
			{
				// An earlier player's settings, armies and message marks are saved or dropped
				// before the new player replaces it.
				if (PlayerState.Current != null)
				{
					SavedSettings.Flush();
					ReplacedPlayer.DropArmies();
					MessageMarks.SaveNew();
				}
				PlayerState.Current = response.Player;
				LoginExtras.Current = response.ddm;
				TutorialProgress.Finish(0);
				// The same PlayerPrefs flag the tutorial path reads is set to 1 here.
				PlayerPrefs.SetInt(MessageFactory.LookupString(1648918280), 1);
				ClientSettings.DeviceKey = response.DeviceKey;
				PropertyChange.GetCurrent().SetDeviceKey(response.DeviceKey);
				// RefreshPlayerData runs after a 0.1 delay, once PlayerState.Current holds the new
				// player.
				Mineria.Utils.UpdateManager.BeginInvoke(new Action(LoginManager.RefreshPlayerData), 0.1f);
				AnalyticsTracker.GetInstance().TrackSessionDuration();
				// The ping coroutine needs PlayerState.Current set, since it reads PlayerId for
				// its header.
				Mineria.Utils.UpdateManager.BeginCoroutine(this.RequestContinentUrl(PlayerState.Current.Continent.PingAddress));
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add("platform", "ios");
				// Records the tutorial completion with the analytics services.
				AppsFlyer.trackRichEvent("af_tutorial_completion", dictionary);
				com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
				com.adjust.sdk.Adjust.trackEvent(adjustEvent);
				this.sessionEvent.Invoke(false);
			}
			else
			{
				MessageBox.Show(Localization.Get("common.dlg.tvsgbe"), ServerErrorText.Get(ServerErrorCode.ERROR_USER_CANNOT_CREATE), false, true);
			}
		}
		else
		{
			MessageBox.Show(Localization.Get("common.dlg.tvsgbe"), ServerErrorText.Get(response.Error), false, true);
		}
	}

	private void OnLoggedIn(MoveResponse response, PropertyChange connection)
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.progressEvent.Invoke(1f, 1f);
		// A failed reply with error id 132 goes to DeviceNotFound.Handle; other errors show a
		// message box.
		if (BaseResponse.SUCCESS(response))
		{
			if (response.Player != null)
			{
				PlayerState.Current = response.Player;
				LoginExtras.Current = response.ddm;
				// For a tombstoned player, PlayerId is replaced by ReplacementId. Reassigning Current to itself
				// runs its setter with the new value, then the splash scene restarts the flow.
				if (!PlayerState.Current.IsTombstone)
				{
					// Armies come from the login reply and are loaded into the report before
					// listeners hear true.
					PlayerState.Current.Report.OwnedArmiesArray = response.Armies;
					PlayerState.Current.Report.ReloadArmies();
					PropertyChange.GetCurrent().SetDeviceKey(ClientSettings.DeviceKey);
					HelpSystem.ResetHelpCount();
					Mineria.Utils.UpdateManager.BeginCoroutine(this.RequestContinentUrl(PlayerState.Current.Continent.PingAddress));
					this.sessionEvent.Invoke(true);
				}
				else
				{
					PlayerState.Current.PlayerId = PlayerState.Current.ReplacementId;
					PlayerState.Current = PlayerState.Current;
					ServiceHub.Scene.SplashScene.pon();
				}
			}
			else
			{
				MessageBox.Show(Localization.Get("common.dlg.tvsgbe"), ServerErrorText.Get(ServerErrorCode.ERROR_USER_CANNOT_LOGIN), false, true);
			}
		}
		else if (response.Error.Id == 132)
		{
			DeviceNotFound.Handle();
			Mineria.GUI.UIDialog.ClearLightDismissDialogs();
		}
		else
		{
			MessageBox.Show(Localization.Get("common.dlg.tvsgbe"), ServerErrorText.Get(response.Error), false, true);
		}
	}

	private static void OpenDownloadPage(int button)
	{
		// Does nothing when no account has been received yet.
		if (AccountInfo.Current != null)
		{
			Application.OpenURL(AccountInfo.Current.DownloadUrl);
		}
	}

	private void RequestGameData()
	{
		if (this.IsDisposed)
		{
			return;
		}
		// Sends the continent code and, only when the local version is valid, the cached version
		// of every table, each null if that table is absent.
		this.progressEvent.Invoke(0.5f, 0.7f);
		GameDataCommand command = new GameDataCommand();
		BulkDataRequest request = new BulkDataRequest();
		request.DataPartA = ClientSettings.Platform;
		request.DataPartB = ClientSettings.BuildVersion;
		request.DataPartAE = Application.identifier;
		request.DataPartD = (PlayerState.Current != null && !PlayerState.Current.Continent.IsTutorial) ? PlayerState.Current.PlayerId : null;
		request.DataPartC = Mineria.GUI.LocalizationLanguage.CurrentLanguage;
		request.DataPartE = Continent.Current.Code;
		bool versionValid = ClientSettings.IsVersionValid;
		request.DataPartN = (versionValid && GiftTable.Current != null) ? GiftTable.Current.Version : null;
		request.DataPartG = (versionValid && ChestList.Current != null) ? ChestList.Current.ljp : null;
		request.DataPartH = (versionValid && SeasonPass.Current != null) ? SeasonPass.Current.fgd : null;
		request.DataPartI = (versionValid && CurrencyList.Current != null) ? CurrencyList.Current.eeu : null;
		request.DataPartJ = (versionValid && EventSchedule.Current != null) ? EventSchedule.Current.mfn : null;
		request.DataPartK = (versionValid && RewardTable.Current != null) ? RewardTable.Current.lhf : null;
		request.DataPartL = (versionValid && PlayerStats.Current != null) ? PlayerStats.Current.dcv : null;
		request.DataPartM = (versionValid && MatchHistory.Current != null) ? MatchHistory.Current.itc : null;
		request.DataPartP = (versionValid && FriendList.Current != null) ? FriendList.Current.jck : null;
		request.DataPartQ = (versionValid && NotificationList.Current != null) ? NotificationList.Current.chq : null;
		request.DataPartR = (versionValid && GuildData.Current != null) ? GuildData.Current.gml : null;
		request.DataPartS = (versionValid && Leaderboard.Current != null) ? Leaderboard.Current.knk : null;
		request.DataPartT = (versionValid && ConfigData.Current != null) ? ConfigData.Current.ServerUrl : null;
		request.DataPartU = (versionValid && Promotions.Current != null) ? Promotions.Current.dfs : null;
		request.DataPartV = (versionValid && DailyDeals.Current != null) ? DailyDeals.Current.ket : null;
		request.DataPartW = (versionValid && WeeklyDeals.Current != null) ? WeeklyDeals.Current.kfd : null;
		request.DataPartZ = (versionValid && TournamentData.Current != null) ? TournamentData.Current.iyk : null;
		request.DataPartAA = (versionValid && Banners.Current != null) ? Banners.Current.fcy : null;
		request.DataPartAB = (versionValid && Maintenance.Current != null) ? Maintenance.Current.ghh : null;
		request.DataPartAC = (versionValid && Rankings.Current != null) ? Rankings.Current.kxo : null;
		request.DataPartAF = (versionValid && SeasonData.Current != null) ? SeasonData.Current.goz : null;
		request.DataPartAG = (versionValid && Mailbox.Current != null) ? Mailbox.Current.hzt : null;
		command.Send(request).SetCallback(new CommandBase<BulkDataRequest, SessionResponse>.Callback(this.OnGameDataReceived));
	}

	private static void RefreshPlayerData()
	{
		// Asks for fresh player state and match history with no callbacks.
		PlayerState.Current.RefreshState(0, null);
		MatchHistory.Current.itl((Action)null);
	}

	private void OnGameDataReceived(SessionResponse response, PropertyChange connection)
	{
		if (this.IsDisposed)
		{
			return;
		}
		this.progressEvent.Invoke(0.7f, 0.7f);
		// Every table below is replaced, including with null values the reply carries.
		if (response.Error == null)
		{
			this.SaveLastUsed(connection.GetName(), connection.GetAddress());
			GiftTable.Current = response.Gifts;
			ChestList.Current = response.Chests;
			SeasonPass.Current = response.Season;
			CurrencyList.Current = response.Currencies;
			EventSchedule.Current = response.Events;
			RewardTable.Current = response.Rewards;
			PlayerStats.Current = response.Stats;
			MatchHistory.Current = response.Matches;
			FriendList.Current = response.Friends;
			NotificationList.Current = response.Notices;
			GuildData.Current = response.GuildInfo;
			Leaderboard.Current = response.Ranking;
			ConfigData.Current = response.Config;
			Promotions.Current = response.Promos;
			DailyDeals.Current = response.Daily;
			WeeklyDeals.Current = response.Weekly;
			TournamentData.Current = response.Tournament;
			Banners.Current = response.Banner;
			Maintenance.Current = response.Downtime;
			Rankings.Current = response.Standings;
			ClientSettings.GameDataCode = response.ErrorCode;
			SeasonData.Current = response.SeasonList;
			Mailbox.Current = response.Mail;
			// Recording the build version marks the cached tables as belonging to this build.
			ClientSettings.LocalVersion = ClientSettings.BuildVersion;
			if (PlayerState.Current != null && !PlayerState.Current.Continent.IsTutorial)
			{
				// A continent under maintenance shows the notice and ends the flow; one near
				// maintenance shows it and continues.
				if (PlayerState.Current.ContinentUnderMaintenance != null)
				{
					ShowMaintenanceNotice(PlayerState.Current.ContinentUnderMaintenance);
					return;
				}
				if (PlayerState.Current.ContinentNearMaintenance != null)
				{
					ShowMaintenanceNotice(PlayerState.Current.ContinentNearMaintenance);
				}
				// An existing non-tutorial player logs in; otherwise the current continent's
				// maintenance state is checked the same way.
				this.RequestLogin();
			}
			else
			{
				if (Continent.Current.IsUnderMaintenance)
				{
					ShowMaintenanceNotice(Continent.Current);
					return;
				}
				if (Continent.Current.IsNearMaintenance)
				{
					ShowMaintenanceNotice(Continent.Current);
				}
				// The createAccount flag from BeginLogin picks between a new account and a
				// tutorial session.
				if (this.createAccount)
				{
					this.RequestNewAccount();
				}
				else
				{
					this.RequestTutorialSession();
				}
			}
		}
		else
		{
			MessageBox.Show(Localization.Get("common.dlg.tvsgbe"), ServerErrorText.Get(response.Error), false, true);
		}
	}
}

/*
 * Acts as one row of a virtualized list and draws a ContinentData record from Data. Assigning Data
 * moves the PropertyChanged subscription from the old object to the new one and redraws, so later
 * property changes redraw the row by themselves. The redraw switches on the record's gcw value.
 * Value 0 shows the full row with rank, emblem, texts and entry condition. Values 1 and 2 hide
 * those parts and show only one popup label each. Setting Index or Total only resets the button
 * sprites.
 */
using System.ComponentModel;
using Mineria.Data;
using Mineria.GUI;
using UnityEngine;

public sealed class GuildListItem : UIControl, IVirtualizedListItem
{
	private UIWidget itemWidget;
	private UIButton _btn;
	private object _data;
	private int _index;
	private int _total;
	private UILabel _labelToSetRank;
	private UISprite _bgLabelRank;
	private EmblemPreview _rankTexture;
	private UILabel _labelToSetGuildInfo;
	private UILabel _labelToSetLeaderInfo;
	private UILabel _labelToSetGuildJoinRequirement;
	private GameObject _entryConditionObject;

	/// <summary>
	/// Looks up the cached widgets once here. The redraw still fetches several other children by
	/// name on every call.
	/// </summary>
	public GuildListItem(GameObject container) : base("List/GuildItem", container)
	{
		itemWidget = UIObject.GetComponent<UIWidget>();
		_btn = UIObject.GetComponent<UIButton>();
		_labelToSetRank = UIObject.GetChild<UILabel>("LabelRank");
		_bgLabelRank = UIObject.GetChild<UISprite>("Widget_RankBadge");
		_rankTexture = new EmblemPreview(UIObject.GetChild("Emblem"));
		_labelToSetGuildInfo = UIObject.GetChild<UILabel>("Label_GuildInfo");
		_labelToSetLeaderInfo = UIObject.GetChild<UILabel>("Label_Member");
		_labelToSetGuildJoinRequirement = UIObject.GetChild<UILabel>("Label_JoinRequirement");
		_entryConditionObject = UIObject.GetChild("EntryCondition");
	}
	public UIWidget Item => itemWidget;
	public object Data
	{
		get
		{
			return _data;
		}
		set
		{
			// Compares by reference, so assigning the same object again does nothing and never
			// subscribes twice. The old object is unsubscribed before the new one is stored and
			// subscribed.
			if (_data != value)
			{
				_UnregisterForPropertyChanges();
				_data = value;
				_RegisterForPropertyChanges();
				_RefreshVisibleState();
			}
		}
	}
	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			// A change here resets only the button sprites. The "#n" rank text takes the new Index
			// at the next redraw.
			if (_index != value)
			{
				_index = value;
				ChangeBtn();
			}
		}
	}
	public int Total
	{
		get
		{
			return _total;
		}
		set
		{
			if (_total != value)
			{
				_total = value;
				ChangeBtn();
			}
		}
	}
	protected override void _DisposeInternal()
	{
		// Clearing Data first unsubscribes from the current object before the base teardown runs.
		Data = null;
		base._DisposeInternal();
	}
	private void _RegisterForPropertyChanges()
	{
		// Only an ObservableEntity gets a subscription. Any other object is stored without one.
		if (_data is ObservableEntity observableEntity)
		{
			observableEntity.PropertyChanged += _RefreshVisibleState;
		}
	}
	private void _UnregisterForPropertyChanges()
	{
		if (_data is ObservableEntity observableEntity)
		{
			observableEntity.PropertyChanged -= _RefreshVisibleState;
		}
	}
	/// <summary>
	/// Matches the PropertyChanged signature. Any property change triggers a full redraw.
	/// </summary>
	private void _RefreshVisibleState(object sender, PropertyChangedEventArgs e)
	{
		_RefreshVisibleState();
	}
	private void ChangeBtn()
	{
		// Applies the unselected sprite set. When the item is selected, the end of
		// _RefreshVisibleState overwrites the normal and hover sprites afterwards.
		_btn.normalSprite = (_btn.hoverSprite = "ListFrame_Selected");
		_btn.pressedSprite = (_btn.disabledSprite = "ListFrame_SelectedHover");
	}
	private void _RefreshVisibleState()
	{
		// A Data that is null or not a ContinentData leaves the row exactly as it was last drawn.
		if (!(_data is ContinentData guild))
		{
			return;
		}
		// Cases 1 and 2 below force this to false. A gcw outside 0 to 2 changes no visibility and
		// only applies the sprites at the end.
		bool selected = guild.IsSelected;
		switch (guild.gcw)
		{
		case 2:
			// Hides the row background, rank and member parts and shows only Label_PopupDestroy.
			// Case 1 does the same with Label_PopupBattle.
			UIObject.GetComponent<UISprite>().enabled = false;
			MineriaExtensions.GetChild(UIObject, "Widget_RankBadge").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "LabelRank").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "Panel_StandMemberBg").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "Label_Member").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, MessageFactory.LookupString(1648896041)).SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "Label_PopupBattle").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "Label_PopupDestroy").SetActive(value: true);
			selected = false;
			break;
		case 1:
			UIObject.GetComponent<UISprite>().enabled = false;
			MineriaExtensions.GetChild(UIObject, "Widget_RankBadge").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "LabelRank").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "Panel_StandMemberBg").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "Label_Member").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, MessageFactory.LookupString(1648896041)).SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "Label_PopupBattle").SetActive(value: true);
			MineriaExtensions.GetChild(UIObject, "Label_PopupDestroy").SetActive(value: false);
			selected = false;
			break;
		case 0:
			UIObject.GetComponent<UISprite>().enabled = true;
			MineriaExtensions.GetChild(UIObject, "Widget_RankBadge").SetActive(value: true);
			MineriaExtensions.GetChild(UIObject, "LabelRank").SetActive(value: true);
			MineriaExtensions.GetChild(UIObject, "Panel_StandMemberBg").SetActive(value: true);
			MineriaExtensions.GetChild(UIObject, "Label_Member").SetActive(value: true);
			MineriaExtensions.GetChild(UIObject, MessageFactory.LookupString(1648896041)).SetActive(value: true);
			MineriaExtensions.GetChild(UIObject, "Label_PopupBattle").SetActive(value: false);
			MineriaExtensions.GetChild(UIObject, "Label_PopupDestroy").SetActive(value: false);
			// Index is zero-based, so Index 0 shows "#1".
			_labelToSetRank.text = $"#{Index + 1}";
			// The badge background shows for Index 0 to 98, that is ranks #1 to #99.
			_bgLabelRank.enabled = Index < 99;
			// "F0" drops the decimals. One entry-condition branch below overwrites this text.
			_labelToSetGuildJoinRequirement.text = guild.GuildStatsValue.ToString("F0");
			_rankTexture.Show(CoatOfArms.Unpack(guild.CoA));
			_labelToSetGuildInfo.text = string.Format(Localization.Get("S_24_004_005"), guild.Name, guild.ShortCode);
			_labelToSetLeaderInfo.text = TimeFormatter.Format(ConfigData.Current.GuildGiftDisabled ? "S_24_004_001" : "S_24_004_003", new object[] { guild.Leader, guild.MemberCount, guild.Continent.GuildMaxSize, guild.GiftLevel });
			// Both entry-condition children are hidden first, so each branch below only switches
			// on what it needs. A gcx matching no branch leaves both hidden.
			MineriaExtensions.GetChild(_entryConditionObject, "Label_Password").SetActive(value: false);
			MineriaExtensions.GetChild(_entryConditionObject, "LabelRankSetBg").SetActive(value: false);
			// A reference comparison. Guilds on another continent get its Number as a prefix.
			if ((object)guild.Continent != (object)PlayerState.Current.Continent)
			{
				_labelToSetGuildInfo.text = $"[{guild.Continent.Number}] {_labelToSetGuildInfo.text}";
			}
			string entryCondition = guild.gcx;
			if (entryCondition == "Label_Password")
			{
				MineriaExtensions.GetChild(_entryConditionObject, "Label_Password").SetActive(value: true);
				MineriaExtensions.GetChild(_entryConditionObject, "LabelRankSetBg").SetActive(value: false);
			}
			else if (entryCondition == "LabelRankSetBg")
			{
				MineriaExtensions.GetChild(_entryConditionObject, "Label_Password").SetActive(value: false);
				MineriaExtensions.GetChild(_entryConditionObject, "LabelRankSetBg").SetActive(value: true);
				MineriaExtensions.GetChild<UISprite>(_entryConditionObject, "LabelRankSetBg").spriteName = MessageFactory.LookupString(1648901567);
			}
			else if (entryCondition == "LabelRank" || entryCondition == "Label_Badge")
			{
				// This branch only reformats the requirement value and leaves both entry-condition
				// children hidden.
				_labelToSetGuildJoinRequirement.text = TimeFormatter.Format((float)guild.GuildStatsValue);
			}
			else if (entryCondition == "Label_Badge_Icon")
			{
				MineriaExtensions.GetChild(_entryConditionObject, "Label_Password").SetActive(value: false);
				MineriaExtensions.GetChild(_entryConditionObject, "LabelRankSetBg").SetActive(value: true);
				MineriaExtensions.GetChild<UISprite>(_entryConditionObject, "LabelRankSetBg").spriteName = ConfigData.Current.ShopKey;
			}
			// Runs after all visibility changes in this case so the depths reflect the final
			// layout.
			DepthSorter.UpdateDepths(MineriaExtensions.GetChild(UIObject, MessageFactory.LookupString(1648896041)));
			break;
		}
		if (selected)
		{
			// Copies the pressed sprite into normal and hover, so a selected row keeps its pressed
			// look.
			_btn.normalSprite = (_btn.hoverSprite = _btn.pressedSprite);
		}
		else
		{
			ChangeBtn();
		}
	}
}

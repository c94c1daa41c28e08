/*
 * Builds several UI pieces: a countdown icon, a settings panel, a ranking dialog, a referral gift
 * dialog and a work-task march control. CountdownItem has three constructors that fill different
 * fields, and the first non-null of item, temple or building definition decides what RefreshLabel
 * shows. SettingsControl saves the battery option and notification choices and sends the
 * notification state to the server. RankingDialog sends a ranking request when it is set up and
 * fills its list when the reply arrives. ReferralGiftDialog redraws from its model on each change
 * and claims the reward once, on the first tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mineria.Audio;
using Mineria.Data;
using Mineria.GUI;
using Mineria.Network;
using ServiceHub.Model;
using UnityEngine;

///<summary>
/// 카운트다운 항목
///</summary>
public sealed class CountdownItem : UIControl, IComparable<CountdownItem> {
    /// <summary>
    /// 아이템 정보
    /// </summary>
    private ItemDefinition item;
    
    /// <summary>
    /// 완료 시간
    /// </summary>
    private DateTime endTime;
    
    /// <summary>
    /// 시작 시간
    /// </summary>
    private DateTime startTime;
    
    /// <summary>
    /// 카운트다운 레이블
    /// </summary>
    private UILabel countdownLabel;
    
    /// <summary>
    /// 건물 정의
    /// </summary>
    private BuildingDefinition definition;
    
    /// <summary>
    /// 신전 정보
    /// </summary>
    private TempleInfo temple;

    /// <summary>
    /// 레이블 표시 여부
    /// </summary>
    private bool isShown = true;

    /// <summary>
    /// 건물 정의로부터 생성(빌더 / 세이지 수 표시)
    /// </summary>
    /// <param name="parent">부모 객체</param>
    /// <param name="buildingDefinition">건물 정의</param>
    public CountdownItem(GameObject parent, BuildingDefinition buildingDefinition)
        : base(MessageFactory.LookupString(1648893396), parent) {
        // Only the definition is stored here; item and temple stay null, so RefreshLabel always
        // takes its building branch for objects built this way.
        this.definition = buildingDefinition;
        // All three constructors look up the same named label child, so the shared prefab must
        // contain it.
        this.countdownLabel = this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648912409));
        this.countdownLabel.gameObject.SetActive(true);
        // Types 56 and 57 get an icon prefab and a larger label (font 36, shadow offset 1.5 on
        // both axes). These are also the only types RefreshLabel writes text for: builder counts
        // for 56 and sage counts for 57. Any other type gets no icon, and its label text is never
        // set.
        switch (this.definition.TypeId) {
            case 56:
                this.UIObject.GetComponent<UIPrefabLoader>().Prefab =
                    MessageFactory.LookupString(1648893390);
                this.countdownLabel.fontSize = 36;
                this.countdownLabel.effectDistance = Vector2.one * 1.5f;
                break;
            case 57:
                this.UIObject.GetComponent<UIPrefabLoader>().Prefab =
                    MessageFactory.LookupString(1648893412);
                this.countdownLabel.fontSize = 36;
                this.countdownLabel.effectDistance = Vector2.one * 1.5f;
                break;
            default:
                this.UIObject.GetComponent<UIPrefabLoader>().Prefab = null;
                break;
        }

        // The collider is switched off and no click handler is attached, so a building entry does
        // not react to taps.
        this.UIObject.GetComponent<BoxCollider>().enabled = false;
        // Fills the count text at once instead of waiting for the first periodic refresh.
        this.RefreshLabel();
    }

    /// <summary>
    /// 아이템 정보로 생성
    /// </summary>
    /// <param name="parent">부모 객체</param>
    /// <param name="itemDefinition">아이템 정보</param>
    /// <param name="end">완료 시간</param>
    /// <param name="start">타이머 시작 시간</param>
    public CountdownItem(GameObject parent, ItemDefinition itemDefinition, DateTime end, DateTime start)
        : base(MessageFactory.LookupString(1648893396), parent) {
        // startTime is the key CompareTo sorts on. The other two constructors never set it, so it
        // stays at DateTime.MinValue and those entries sort before every item entry.
        this.item = itemDefinition;
        this.endTime = end;
        this.startTime = start;
        this.countdownLabel = this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648912409));
        // A null item builds an empty placeholder slot instead of a countdown.
        if (this.item != null) {
            this.UIObject.GetComponent<UIPrefabLoader>().Prefab =
                this.item.iconName;
            var collider = this.UIObject.GetComponent<BoxCollider>();
            collider.enabled = true;
            // The hit box is 80 by 160 around (0, -40), covering x from -40 to 40 and y from -120
            // to 40.
            collider.center = new Vector3(0f, -40f, 0f);
            collider.size = new Vector3(80f, 160f, 0f);
            this.countdownLabel.gameObject.SetActive(true);
            this.RefreshLabel();
            // Taps go to OnClicked, which shows the full-format remaining time.
            this.UIObject.GetEventListener().onClick =
                this.OnClicked;
        }
        else {
            // Here the label is hidden and RefreshLabel is not called. With item, temple and
            // definition all null, a later RefreshLabel call changes nothing and returns false.
            this.UIObject.GetComponent<UIPrefabLoader>().Prefab = null;
            this.UIObject.GetChild<UISprite>(MessageFactory.LookupString(1648887588)).spriteName
                = MessageFactory.LookupString(1648893340);
            var collider = this.UIObject.GetComponent<BoxCollider>();
            collider.enabled = true;
            // The placeholder box is 160 by 160 around (40, -40), covering x from -40 to 120 and y
            // from -120 to 40.
            collider.center = new Vector3(40f, -40f, 0f);
            collider.size = new Vector3(160f, 160f, 0f);
            this.countdownLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 신전 정보로 생성
    /// </summary>
    /// <param name="parent">부모 객체</param>
    /// <param name="templeInfo">신전 정보</param>
    /// <param name="end">완료 시간</param>
    public CountdownItem(GameObject parent, TempleInfo templeInfo,
        DateTime end)
        : base(MessageFactory.LookupString(1648893396), parent) {
        // templeInfo is dereferenced below for its icon, so a null temple throws. Unlike the other
        // constructors, this one does not activate the label itself; RefreshLabel activates it
        // while the end time has not passed.
        this.temple = templeInfo;
        this.countdownLabel = this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648912409));
        this.endTime = end;
        this.UIObject.GetComponent<UIPrefabLoader>().Prefab = this.temple.IconUI;
        this.UIObject.GetComponent<BoxCollider>().enabled = false;
        this.RefreshLabel();
    }

    /// <summary>
    /// 레이블 표시 여부 반환
    /// </summary>
    public bool IsShown() {
        return this.isShown;
    }

    /// <summary>
    /// 레이블 표시 여부 설정
    /// </summary>
    /// <param name="shown">표시 여부</param>
    public void IsShown(bool shown) {
        // Refreshing at once makes the label's visibility follow the new flag without waiting for
        // the next tick.
        this.isShown = shown;
        this.RefreshLabel();
    }

    /// <summary>
    /// 시작 시간으로 비교
    /// </summary>
    /// <param name="other">비교할 객체</param>
    public int CompareTo(CountdownItem other) {
        // Earlier start times sort first, and equal times return 0. For example, a start of 10:00
        // against 10:05 gives -1.
        var result = 0;
        if (this.startTime > other.startTime) {
            result = 1;
        }
        else if (this.startTime < other.startTime) {
            result = -1;
        }

        return result;
    }

    /// <summary>
    /// 레이블 갱신 함수
    /// </summary>
    /// <returns>표시할 내용이 있는지 여부</returns>
    public bool RefreshLabel() {
        // Returns true while a countdown is still running or for building types 56 and 57. It
        // returns false once the end time has passed, when nothing is attached, or for any other
        // building type.
        var refreshed = false;
        if (this.item != null) {
            // The comparison uses >=, so the exact end moment still counts as running and shows
            // zero. Each ServerClock.GetTime call is a separate read.
            if (this.endTime >= ServerClock.GetTime()) {
                // Visibility is updated only while the countdown runs; after expiry the label
                // keeps its last state and text.
                this.countdownLabel.gameObject.SetActive(this.isShown);
                if (this.isShown) {
                    var remaining =
                        (int) (this.endTime - ServerClock.GetTime()).TotalSeconds;
                    if (remaining == 60) {
                        MessageBox2.ShowBriefly(TimeFormatter.Format(
                            MessageFactory.LookupString(1648916484),
                            this.item.Name));
                    }

                    this.countdownLabel.text = TimeFormatter.Format(this.endTime - ServerClock.GetTime(),
                        TimeFormatter.FormatKind.Short);
                }

                // This is set even when the label is hidden, so a hidden countdown still reports
                // that it has content.
                refreshed = true;
            }
        }
        else if (this.temple != null) {
            // Same flow as the item branch but without the one-minute toast.
            if (this.endTime >= ServerClock.GetTime()) {
                this.countdownLabel.gameObject.SetActive(this.isShown);
                if (this.isShown) {
                    this.countdownLabel.text = TimeFormatter.Format(
                        this.endTime - ServerClock.GetTime(),
                        TimeFormatter.FormatKind.Short);
                }

                refreshed = true;
            }
        }
        else if (this.definition != null) {
            switch (this.definition.TypeId) {
                case 56:
                    // The format receives available then total; for example, 2 free builders out
                    // of 5 fill the two placeholders with 2 and 5.
                    this.countdownLabel.text = string.Format(
                        Localization.Get(MessageFactory.LookupString(1648893324)),
                        PlayerState.Current.MainCity.AvailableBuilderCount,
                        PlayerState.Current.MainCity.Builders);
                    refreshed = true;
                    break;
                case 57:
                    this.countdownLabel.text = string.Format(
                        Localization.Get(MessageFactory.LookupString(1648893324)),
                        PlayerState.Current.MainCity.AvailableSageCount,
                        PlayerState.Current.MainCity.SageCount);
                    refreshed = true;
                    break;
            }
        }

        return refreshed;
    }

    /// <summary>
    /// 이벤트 리스너 함수
    /// </summary>
    /// <param name="go">이벤트 리스너를 등록한 객체</param>
    private void OnClicked(GameObject go) {
        if (this.item != null) {
            // The item's category string is used as the localization key, filled with the item
            // name and the remaining time in full format.
            MessageBox2.ShowBriefly(Localization.Format(this.item.category,
                this.item.Name,
                TimeFormatter.Format(this.endTime - ServerClock.GetTime(),
                    TimeFormatter.FormatKind.Full)));
        }
    }
}

    /// <summary>
    /// 옵션 설정 컨트롤
    /// </summary>
    public sealed class SettingsControl : UIControl {
        public SettingsControl(GameObject parent) : base("Settings", parent) {
            // Both labels are filled from the stored settings as soon as the control is built.
            UpdateLanguageLabel();
            UpdateBatteryLabel();
            // A tap on the battery row moves on to the next of its three options and keeps it.
            this.UIObject.GetEventListener(MessageFactory.LookupString(1648943741)).onClick = go => {
                // The modulo wraps the value around, for example 2 becomes (2 + 1) % 3 = 0. Saving
                // happens before the label update, so the label shows the value that was stored.
                ClientSettings.BatteryOption = (ClientSettings.BatteryOption + 1) % 3;
                ClientSettings.Save();
                UpdateBatteryLabel();
            };
        }

        /// <summary>
        /// 언어 레이블 갱신 함수
        /// </summary>
        private void UpdateLanguageLabel() {
            
            // This default text stays when the config or its table is missing or no row matches.
            var languageName = Localization.Get(MessageFactory.LookupString(1648943671));
            if (ConfigData.Current != null
                && ConfigData.Current.ItemNameTable != null) {
                // Each row holds a language code at [0] and a localization key at [1]. The loop
                // does not stop at the first match, so the last matching row wins.
                for (var index = 0; index < ConfigData.Current.ItemNameTable.Length; index++) {
                    if (ClientSettings.TranslationLanguage==ConfigData.Current.ItemNameTable[index][0]) {
                        languageName = Localization.Get(ConfigData.Current.ItemNameTable[index][1]);
                    }
                }
            }

            this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648943633), MessageFactory.LookupString(1648896981))
                .text = languageName;
        }

        /// <summary>
        /// Battery saving
        ///  배터리 절약 상태 레이블 갱신
        /// </summary>
        private void UpdateBatteryLabel() {
            // Only 0, 1 and 2 are handled; any other stored value leaves the label text as it was.
            switch (ClientSettings.BatteryOption) {
                case 0:
                    this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648943741),
                            MessageFactory.LookupString(1648896981))
                        .text = Localization.Get(
                            MessageFactory.LookupString(1648943877));
                    break;
                case 1:
                    this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648943741),
                            MessageFactory.LookupString(1648896981))
                        .text = Localization.Get(
                            MessageFactory.LookupString(1648943934));
                    break;
                case 2:
                    this.UIObject.GetChild<UILabel>(MessageFactory.LookupString(1648943741),
                            MessageFactory.LookupString(1648896981))
                        .text = Localization.Get(
                            MessageFactory.LookupString(1648943835));
                    break;
            }
        }

        /// <summary>
        /// 알림 토글 상태 변경 함수
        /// </summary>
        /// <param name="toggle">이벤트 리스너를 등록한 객체</param>
        /// <param name="index">알림설정 토글 종류 인덱스</param>
        /// <param name="inverted">토글 표시를 반대로 할지 여부</param>
        private void ToggleNotification(GameObject toggle,
            int index, bool inverted) {
            // 알림 설정
            PlayerState.Current.SetNotification(index, !PlayerState.Current.IsNotificationOn(index));
            // When inverted, the toggle is drawn as the opposite of the stored setting, so an
            // enabled notification appears switched off.
            if (inverted) {
                this.SetToggleState(toggle, !PlayerState.Current.IsNotificationOn(index));
            }
            else {
                this.SetToggleState(toggle, PlayerState.Current.IsNotificationOn(index));
            }

            // The whole NotificationSetting value is sent after each single toggle. No callback is
            // attached, so the local state stays changed whatever the server replies.
            var command = new SaveNotificationSettingsCommand(); 
            
            var request = new BuildRequest(); 
            request.SetValue(PlayerState.Current.NotificationSetting); 
            command.Send(request); 
        }

        /// <summary>
        /// 토글 표시 변경 함수
        /// </summary>
        /// <param name="toggle">이벤트 리스너를 등록한 객체</param>
        /// <param name="on">해당 토글의 상태: true or false</param>
        private void SetToggleState(GameObject toggle,
            bool on) {
            
            var sprite = toggle.GetChild<UISprite>(MessageFactory.LookupString(1648938762));
            // Both the sprite and its x position change: on moves it to 40, off to -40, and y and
            // z are kept.
            sprite.spriteName = on
                ? MessageFactory.LookupString(1648938804)
                : MessageFactory.LookupString(1648938789);
            sprite.transform.localPosition = new Vector3(on ? 40 : -40,
                sprite.transform.localPosition.y,
                sprite.transform.localPosition.z);
        }

        private sealed class ToggleContext {
            internal GameObject iconObject;
            internal GameObject rootObject;
            internal SettingsControl owner;
        }
    }


    /// <summary>
    /// 랭킹 다이얼로그
    /// </summary>
    public sealed class RankingDialog : UIDialog {
        
        /// <summary>
        /// 가상화 리스트
        /// </summary>
        private VirtualizedListView listView;

        /// <summary>
        /// 데이터 소스
        /// </summary>
        private ObservableList<ListEntry> entries;

    /// <summary>
    /// 랭킹 다이얼로그 초기화
    /// </summary>
    /// <param name="rankingName">랭킹 이름</param>
    /// <param name="rankingType">랭킹 종류</param>
    /// <param name="title">제목</param>
    /// <param name="showDetails">항목 팩토리 옵션</param>
    protected void _InitializeDialog(string rankingName,
        string rankingType, string title,
        bool showDetails) {
        // Input behind the dialog is blocked and a tap on the background dismisses it; the
        // full-screen effect is turned off.
        this._backgroundMode
            =
            UIDialog.BackgroundMode.BlockedAndTapToDismiss;
        this._fullScreenEffect =
            UIDialog.FullScreenEffect.Disabled;
        // 제목 포멧
        this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648886201)).text =
            title;
        // The list is created empty and bound to the view before any request is sent; the reply
        // later appends to it.
        this.entries = new ObservableList<ListEntry>();
        // 가상화 리스트 생성
        this.listView = this.DialogObject
                .GetChild<VirtualizedListView>(MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648918057));
        // 데이터 팩토리 등록
        this.listView.Factory = new ListItemFactory6(showDetails, null);
        // 데이터 등록
        this.listView.Data = this.entries;
        // The list's y position comes from the screen height: for a height of 1136, (1136 - 208) /
        // 2 - 48 = 416; x is fixed at 4.
        var widget = this.listView.GetComponent<UIWidget>();
        // 리스트 위치 설정
        widget.transform.localPosition = new Vector3(4f,
            (ScreenInfo.GetSize().y - 208f) / 2f - 48f, 0f);
        // 랭킹 요청
        var command = new RankingCommand();
        
        // The request carries rankingName as its Key plus the ranking type; the reply is handled
        // by OnRankingsReceived.
        var request = new AlphaRecord();
        request.Key = rankingName; 
        request.SetRanking(rankingType); 
        // 패킷 요청 및 콜백 함수
        command.Send(request)
                .SetCallback(this.OnRankingsReceived);
    }

    /// <summary>
    /// 현재 객체 파괴자
    /// </summary>
    protected override void _DestroyDialog() {
        // Both references are released before the base teardown. A ranking reply that arrives
        // afterwards is ignored through the IsDisposed check.
        PrefabUtils.ReleaseObject(ref listView);
        PrefabUtils.ReleaseObject(ref entries);
        base._DestroyDialog();
    }

    /// <summary>
    ///  랭킹 다이얼로그 생성
    /// </summary>
    /// <param name="rankingName">랭킹 이름</param>
    /// <param name="rankingType">랭킹 종류</param>
    /// <param name="title">제목</param>
    /// <param name="showDetails">항목 팩토리 옵션</param>
    /// <returns>생성된 다이얼로그</returns>
    public static RankingDialog Create(
        string rankingName,
        string rankingType, string title,
        bool showDetails) {
        // The four arguments are passed on after the root object and the prefab name.
        return UIDialog.CreateDialog<RankingDialog>(
            DialogHelper.GetRootObject(),
            MessageFactory.LookupString(1648924384),
            rankingName, rankingType, title, showDetails);
    }

    /// <summary>
    /// 랭킹 응답 콜백 함수
    /// </summary>
    /// <param name="response">응답</param>
    /// <param name="change">변경 정보</param>
    private void OnRankingsReceived(BetaRecord response,
        PropertyChange change) {
        // 파괴가 아니고 정상 리턴되고 데이터가 있을 때
        if (!this.IsDisposed && BaseResponse.SUCCESS(response) && response.PrimaryTarget != null) {
            // A child of the list view is hidden once a successful reply with data arrives.
            this.listView
                .GetChild(MessageFactory.LookupString(1648886668)).SetActive(false);
            var members = response.PrimaryTarget.MembersArray;
            // 점수 내림차순 정렬
            Array.Sort(members, CompareByStats);
            this.entries.AddRange(members);
        }
    }

    /// <summary>
    /// 점수 내림차순 비교 함수
    /// </summary>
    private static int CompareByStats(ListEntry first, ListEntry second) {
        // Comparing second against first reverses the natural order and gives descending scores.
        return second.StatsValue.CompareTo(first.StatsValue);
    }
}



    /// <summary>
    /// 선물 다이얼로그
    /// </summary>
    public sealed partial class ReferralGiftDialog : ItemListDialog {
        /// <summary>
        /// 다이얼로그 내용 갱신 함수
        /// </summary>
        protected override void OnModelChanged() {
            // A model change that arrives after the dialog is disposed is ignored.
            if (!this.IsDisposed) {
                
                var label = this.DialogObject
                    .GetChild<UILabel>(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648886657), MessageFactory.LookupString(1648886201));
                
                // There are three states: gkh set and expired, gkh set and not expired, or no
                // model or no gkh. The expired case and the missing case share a sprite but use
                // different title text.
                if (this.model != null && this.model.gkh != null) {
                    
                    if (this.model.IsReferralGiftExpired) {
                        this.DialogObject
                            .GetChild<UISprite>(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648886657))
                            .spriteName =
                            MessageFactory.LookupString(1648886079);
                        label.text = Localization.Get(MessageFactory.LookupString(1648899515));
                    }
                    else {
                        this.DialogObject
                            .GetChild<UISprite>(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648886657))
                            .spriteName =
                            MessageFactory.LookupString(1648887025);
                        label.text =
                            Localization.Get(MessageFactory.LookupString(1648939445));
                    }
                }
                else {
                    this.DialogObject
                        .GetChild<UISprite>(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648886657))
                        .spriteName =
                        MessageFactory.LookupString(1648886079);
                    label.text =
                        Localization.Get(MessageFactory.LookupString(1648925378));
                }

                // The list is cleared before it is refilled, so repeated model changes never
                // duplicate entries.
                this.items.Clear();
                if (this.model != null) {
                    this.items.AddRange(this.model.Items);
                    this.items.Sort(CompareItems);
                    // A default title is written first and replaced only when gki names a deal
                    // that WeeklyDeals finds.
                    this.DialogObject.GetChild<UILabel>(MessageFactory.LookupString(1648887588),
                            MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648912409))
                        .text = Localization.Get(
                        MessageFactory.LookupString(1648938953));
                    if (!string.IsNullOrEmpty(this.model.gki)) {
                        WeeklyDeal deal = WeeklyDeals.Current.FindDeal(this.model.gki);
                        if (deal != null) {
                            this.DialogObject.GetChild<UILabel>(
                                    MessageFactory.LookupString(1648887588),
                                    MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648912409))
                                .text = deal.Name;
                        }
                    }

                    // This child is hidden when a model exists and shown when the model is null.
                    this.DialogObject
                        .GetChild(MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648896786))
                        .SetActive(false);
                }
                else {
                    this.DialogObject
                        .GetChild(MessageFactory.LookupString(1648894379), MessageFactory.LookupString(1648896786))
                        .SetActive(true);
                }
            }
        }

        /// <summary>
        /// 이벤트 리스너 등록
        /// </summary>
        protected override void __n9feacd464f7fa25f2cef3240() {
            // Taps on the gift sprite go to OnGiftClicked.
            this.DialogObject
                .GetChild(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648886657))
                .GetEventListener()
                .onClick =
                this.OnGiftClicked;
        }

        /// <summary>
        ///  선물 다이얼로그 생성 함수
        /// </summary>
        /// <param name="kind">보상 종류</param>
        /// <returns>생성된 다이얼로그</returns>
        public static ReferralGiftDialog Show(RewardKind kind) {
            // kind is passed on after the root object and the prefab name.
            return UIDialog.CreateDialog<ReferralGiftDialog>(
                DialogHelper.GetRootObject(),
                MessageFactory.LookupString(1648922329),
                kind);
        }

        /// <summary>
        /// 아이템 정렬 비교 함수
        /// </summary>
        /// <param name="first">첫 번째 아이템</param>
        /// <param name="second">두 번째 아이템</param>
        /// <returns>비교 결과</returns>
        private static int CompareItems(Item first, Item second) {
            // Index decides first; for example, Index 2 against 5 gives -1. Type is compared only
            // when the Index values are equal.
            return first.Index != second.Index
                ? first.Index.CompareTo(second.Index)
                : first.Type.CompareTo(second.Type);
        }

        /// <summary>
        /// 이벤트 리스너 함수
        /// </summary>
        /// <param name="go">이벤트 리스너를 등록한 객체</param>
        private void OnGiftClicked(GameObject go) {
            // isReady is set before anything else, so later taps on the same dialog do nothing and
            // at most one claim is sent.
            if (!this.isReady) {
                this.isReady = true;
                this.DialogObject
                    .GetChild<UISprite>(MessageFactory.LookupString(1648887588), MessageFactory.LookupString(1648886657))
                    .spriteName =
                    MessageFactory.LookupString(1648886043);
                // The dialog closes before the request goes out; the context keeps a reference to
                // it for the reply handler.
                this.CloseDialog();

                if (this.model != null && this.model.gkh != null) {
                    var context = new ReferralCallbackContext();
                    context.dialog = this;
                    if (this.model.IsReferralGiftExpired) {
                        AudioManager.PlaySound(MessageFactory.LookupString(1648941749));
                    }
                    else {
                        AudioManager.PlaySound(MessageFactory.LookupString(1648922360));
                    }

                    // The current account is captured at tap time, together with the dialog, for
                    // OnClaimReply.
                    context.source = Account.GetCurrent();
                    var command = new ClaimReferralRewardCommand();
                    // 패킷에 보낼 객체
                    var request = new BuildRequest();
                    // The request carries the model's gkc value.
                    request.SetValue(this.model.gkc);

                    // 패킷 요청
                    command.Send(request)
                        .SetCallback(context.OnClaimReply);
                }
                else {
                    // Without a model or gkh, only the sound plays and no claim request is sent.
                    AudioManager.PlaySound(MessageFactory.LookupString(1648941749));
                }
            }
        }

        private sealed partial class ReferralCallbackContext {
            internal Account source;
            internal ReferralGiftDialog dialog;
        }
    }

    /// <summary>
    /// 작업 상태 컨트롤
    /// </summary>
    public sealed class WorkTaskControl : UnitMarchBase {
        /// <summary>
        /// 작업 상태 컨트롤 생성자
        /// </summary>
        public WorkTaskControl(SlotInfo slot, Building first,
            Building second, bool enabled)
            : base(slot, first, second, 3, enabled) {
        }

        /// <summary>
        /// 대상 작업 상태 확인 함수
        /// </summary>
        /// <returns>대상이 작업 중인 7번 또는 17번 건물인지 여부</returns>
        protected override bool HasValidTarget() {
            // Returns true only when a target exists, is working, and has building type id 7 or
            // 17; a missing target gives false.
            return this.targetObject != null
                   && (this.targetObject.IsWorking && (this.targetObject.BuildingTypeId == 7L ||
                                                 this.targetObject.BuildingTypeId == 17L));
        }
    }

using Mineria.GUI;
using Mineria.Utils;
using UnityEngine;

namespace ServiceHub.Scene
{
    /// <summary>
    /// The scene of the game once logged in: its HUD, with the player's name.
    /// </summary>
    public sealed class MainScene : GameScene
    {
        private GameObject hud;

        /// <summary>The map under the HUD: one child per cell in view, a tap opens the cell's dialog, a drag moves the view.</summary>
        private GameObject map;
        private static MainScene s_current;
        private const int ViewCells = 16;
        private const float CellPixels = 64f;
        private BuildingSystemView city;
        private MiniMapPanel miniMap;

        /// <summary>The cell tapped last: the HUD's "CellDetail" shows it in full, its "Mark" marks it.</summary>
        private ServiceHub.Model.MapCell selectedCell;
        private Badges badges;
        private MapArmies armies;
        private ArenaStatusButton arena;

        /// <summary>The world point at the centre of the map view.</summary>
        private static Vector2 s_worldPoint;

        public static Vector2 GetWorldPoint()
        {
            return s_worldPoint;
        }

        /// <summary>Centres the map view on the continent's map position.</summary>
        public static void CenterOn(Continent continent, Vector2 mapPosition)
        {
            s_worldPoint = continent.GetWorldPosition(mapPosition);
            if (s_current != null)
            {
                s_current.miniMap.SetSelectedCell(s_worldPoint);
                MapViewManager.Instance.ViewRect = new Mineria.Data.Rectangle((long)s_worldPoint.x - ViewCells / 2, (long)s_worldPoint.y - ViewCells / 2, ViewCells, ViewCells);
            }
        }

        public static void JumpTo(Continent continent, Vector2 mapPosition)
        {
            CenterOn(continent, mapPosition);
        }

        /// <summary>Centres the map view on the map position and selects what stands there.</summary>
        public static void FocusToMapPoint(Continent continent, Vector2 mapPosition)
        {
            CenterOn(continent, mapPosition);
            MapViewManager.Instance.SelectCellAt(s_worldPoint);
        }

        /// <summary>Centres the map view on the region that holds the map position.</summary>
        public static void FocusToRegion(Continent continent, Vector2 mapPosition)
        {
            CenterOn(continent, (Vector2)continent.GetBlockRectangle((int)mapPosition.x, (int)mapPosition.y).CenterF);
        }

        protected internal override void _Load()
        {
            hud = PrefabUtils.AddPrefabChild("Scene/MainHUD", DialogHelper.GetRootObject());
            city = new BuildingSystemView(DialogHelper.GetRootObject());
            hud.GetChild<UILabel>("PlayerName").text = PlayerState.Current.Name;
            map = hud.GetChild("Map");
            arena = new ArenaStatusButton(hud.GetChild("Arena"));
            UIEventListener.Get(map).onDrag = OnMapDrag;
            miniMap = new MiniMapPanel(hud.GetChild("MiniMap"), PlayerState.Current);
            hud.GetEventListener("CellDetail").onClick = sender =>
            {
                if (selectedCell != null)
                    CellDetailDialog.OpenForCell(selectedCell);
            };
            hud.GetEventListener("Mark").onClick = _OnMark;
            UIEventListener.Get(map).onClick = OnMapClick;
            armies = new MapArmies(map, CellPixels);
            UpdateManager.RegisterCallback(armies, UpdateManager.UpdateGroup.eGUI);
            s_current = this;
            MapViewManager.Instance.AddMapCellsListener(OnMapCellsChanged);
            CenterOn(PlayerState.Current.MainCity.Continent, new Vector2(PlayerState.Current.MainCity.X, PlayerState.Current.MainCity.Y));
            hud.GetEventListener("Army").onClick = sender =>
            {
                if (PlayerState.Current.Report.Armies.Count > 0)
                    ArmyActionDialog.OpenForArmy(new Rect(Screen.width / 2f, Screen.height / 2f, 0f, 0f), PlayerState.Current.Report.Armies[0]);
            };
            hud.GetEventListener("Marches").onClick = sender => MarchQueueDialog.Open(PlayerState.Current);
            hud.GetEventListener("Mail").onClick = _OnMail;
            hud.GetEventListener("Reports").onClick = sender =>
            {
                GuildHelpService[] reports = PlayerState.Current.Report.Reports;
                if (reports.Length > 0)
                    ReportDialog.Create(new Rect(Screen.width / 2f, Screen.height / 2f, 0f, 0f), reports[reports.Length - 1]);
            };
            hud.GetEventListener("Guilds").onClick = button => ModeSelectDialog.Create(ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue());
            UIEventListener.Get(hud.GetChild("Items")).onClick = _OnItems;
            // The bonuses are listed from the guild's table of the game data.
            UIEventListener.Get(hud.GetChild("Bonuses")).onClick = sender =>
            {
                if (GuildData.Current == null)
                    return;
                ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue();
                new BonusPanel(host.DialogObject, host);
            };
            hud.GetEventListener("Chests").onClick = sender => ItemSelectDialog.CreateItemSelectDialog(new Rect(Screen.width / 2f, Screen.height / 2f, 300f, 200f));
            hud.GetEventListener("Shop").onClick = sender => ShopDialog2.Open(ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue(), null);
            hud.GetEventListener("Store").onClick = sender => ShopDialog.Show(ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue());
            hud.GetEventListener("CityInfo").onClick = sender => LordBadgeDialog.ShowFullScreen(0x7F, ServiceHub.Model.LordInfo.FromUser(PlayerState.Current));
            // The boosts held: the items with attribute 8 (ItemData2.IsBuff).
            hud.GetEventListener("Boosts").onClick = sender => ItemSelectionDialog.Open(ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue(), PlayerState.Current.GetItemsByType(8));
            // The events list is built once from the cache as it stands, so the cache is filled first.
            hud.GetEventListener("Events").onClick = sender => _WithEvents(EventsDialog.OpenDefault);
            hud.GetEventListener("Quests").onClick = _OnQuests;
            hud.GetEventListener("Referral").onClick = sender => ReferralInfoDialog.Open();
            hud.GetEventListener("Ranking").onClick = _OnRanking;
            hud.GetEventListener("ReferralGift").onClick = sender => ReferralGiftDialog.Show(PlayerState.Current.Gifts.JoiningReward);
            hud.GetEventListener("Referrals").onClick = sender =>
            {
                ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue();
                ReferralRewardsControl referrals = new ReferralRewardsControl(host.DialogObject);
                host.OnDialogClosed += closed => referrals.Dispose();
            };
            hud.GetEventListener("Help").onClick = sender => WebViewDialog.Open(string.Empty, ConfigData.Current.WebHelpUrl);
            hud.GetEventListener("Standings").onClick = sender =>
            {
                ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue();
                Rect at = new Rect(Screen.width / 2f, Screen.height / 2f, 0f, 0f);
                new ActivityListPanel(PrefabUtils.AddPrefabChild("Events/ActivityList", host.DialogObject), Screen.width, player => CityActionDialog.Show(at, player.Data as PlayerState, host), guild => GuildJoinDialog.Open(at, guild.Data as ContinentData, host));
            };
            hud.GetEventListener("Hero").onClick = sender => HeroInfoDialog.Show(null, PlayerState.Current.MainHero);
            hud.GetEventListener("Troops").onClick = sender => TroopSelectionDialog.ShowDialog(null, PlayerState.Current.MainCity.Troops, PlayerState.Current, 0, 0, null, false);
            hud.GetEventListener("UnitDetail").onClick = sender => UnitDetailDialog.OpenFullScreen(PlayerState.Current.GetCell(PlayerState.Current.MainCity.Troops[0].Type, PlayerState.Current.MainCity.Troops[0].Level));
            hud.GetEventListener("TalentBonus").onClick = sender => BonusDialog.Open(new Rect(Screen.width / 2f, Screen.height / 2f, 0f, 0f), PlayerState.Current.MainHero.Units[0], 0);
            hud.GetEventListener("Notices").onClick = _OnNotices;
            hud.GetEventListener("Settings").onClick = sender => new SettingsControl(ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue().DialogObject);
            hud.GetEventListener("Account").onClick = sender =>
            {
                ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue();
                new CooldownPanel(host.DialogObject, host);
                new AccountListControl(host.DialogObject, null);
            };
            new ExternalLinksControl(hud);
            badges = new Badges(hud);
            UpdateManager.RegisterCallback(badges, UpdateManager.UpdateGroup.eGUI);
            // The coat of arms tables come with the game data.
            if (DailyDeals.Current != null)
            {
                // The device keeps the emblem picked, for each player: the server's state brings none.
                string emblemKey = "CoA_" + PlayerState.Current.PlayerId;
                PlayerState.Current.CoA = PlayerPrefs.GetInt(emblemKey, PlayerState.Current.CoA);
                EmblemPreview emblem = new EmblemPreview(hud.GetChild("Emblem"));
                emblem.Show(CoatOfArms.Unpack(PlayerState.Current.CoA));
                UIEventListener.Get(hud.GetChild("Emblem")).onClick = sender => EmblemPickerDialog.Open(PlayerState.Current.CoA).OnDialogClosed += dialog =>
                {
                    PlayerState.Current.CoA = ((EmblemPickerDialog)dialog).GetConfirmedEmblem().Pack();
                    emblem.Show(CoatOfArms.Unpack(PlayerState.Current.CoA));
                    PlayerPrefs.SetInt(emblemKey, PlayerState.Current.CoA);
                    PlayerPrefs.Save();
                };
            }
        }

        /// <summary>Lists the items held; the list is drawn again whenever the player's items change.</summary>
        private static void _OnItems(GameObject button)
        {
            PlayerState player = PlayerState.Current;
            System.Func<RewardKind> held = () => new RewardKind { Items = player.cpm.FindAll(item => item.Amount > 0).ToArray() };
            ItemListDialog3 dialog = ItemListDialog3.Open(held());
            System.ComponentModel.PropertyChangedEventHandler follow = (sender, e) => dialog.SetModel(held());
            player.PropertyChanged += follow;
            dialog.OnDialogClosed += closed => player.PropertyChanged -= follow;
        }

        /// <summary>
        /// Opens the newest unread message, or else the newest one.
        /// </summary>
        private static void _OnMail(GameObject button)
        {
            MessageEntry[] inbox = PlayerState.Current.Mail.Inbox;
            if (inbox.Length > 0)
                MessageDialog.Open(System.Array.FindLast(inbox, message => !message.IsRead) ?? inbox[inbox.Length - 1]);
        }

        /// <summary>Marks the cell tapped last, up to the player's MaxMarks; MarkListDialog lists the marks.</summary>
        private void _OnMark(GameObject button)
        {
            if (selectedCell == null)
                return;
            if (PlayerState.Current.Marks.Marks.Count >= PlayerState.Current.MaxMarks)
            {
                MessageBox2.ShowBriefly(ServerErrorCode.ERROR_MARK_SLOTS_MAX_OUT);
                return;
            }
            PlayerState.Current.Marks.Marks.Add(new MapLocationLink { Id = selectedCell.MapCellID, ContinentCode = selectedCell.ContinentID, X = selectedCell.X, Y = selectedCell.Y, IsRead = true });
        }

        /// <summary>Moves the view against the drag, a cell per CellPixels.</summary>
        private void OnMapDrag(GameObject target, Vector2 delta)
        {
            Continent continent = BundleOffer.Current.GetContinentAt((int)s_worldPoint.x, (int)s_worldPoint.y) ?? PlayerState.Current.MainCity.Continent;
            CenterOn(continent, continent.GetMapPosition(s_worldPoint - delta * (1f / CellPixels)));
        }

        private void OnMapCellsChanged(object sender, Mineria.Data.CollectionChangedEventArgs e)
        {
            for (int i = map.transform.childCount - 1; i >= 0; i--)
                Object.Destroy(map.transform.GetChild(i).gameObject);
            foreach (ServiceHub.Model.MapCell cell in MapViewManager.Instance.MapCellsInView)
            {
                GameObject cellObject = PrefabUtils.AddPrefabChild("Map/Cell", map);
                ServiceHub.Model.MapCell shown = cell;
                cellObject.name = string.Format("Cell {0},{1}", cell.X, cell.Y);
                cellObject.transform.localPosition = new Vector3((cell.MapLocation.x - s_worldPoint.x) * CellPixels, (cell.MapLocation.y - s_worldPoint.y) * CellPixels, 0f);
                cellObject.GetChild<UILabel>("Label").text = string.Format("{0} {1} {2}", cell.Name, cell.Level, cell.Lord == null ? string.Empty : cell.Lord.Name);
                UIEventListener.Get(cellObject).onClick = clicked =>
                {
                    selectedCell = shown;
                    OnCellClick(shown);
                };
            }
        }

        /// <summary>
        /// Opens the cell's dialog with the march sources in it (the city and each army standing in the field) and its map actions;
        /// they reinforce a city of the player's guild or the guild's temple.
        /// </summary>
        private static void OnCellClick(ServiceHub.Model.MapCell cell)
        {
            GameObject dialog = MapCellDialog.Show(cell, 0).DialogObject;
            bool reinforce = cell.IsOwnedByGuildMember(PlayerState.Current) && (cell.Type == 8 || cell.Type == 1 && !cell.IsOwnedBy(PlayerState.Current));
            new MarchTargetPanel(dialog, PlayerState.Current.MainCity, cell, reinforce, false);
            foreach (ServiceHub.Model.Army army in PlayerState.Current.Report.Armies)
            {
                if (army.IsCamping)
                    new MarchTargetPanel(dialog, army, cell, reinforce, false).UIObject.name = "_AssaultArmyUI " + army.ArmyID;
            }
            MapActionDialog.Show(new ServiceHub.Model.Journey.MapEntity(cell), 0);
        }

        /// <summary>A tap on the map's ground: the relocation menu for the cell at the view's centre.</summary>
        private static void OnMapClick(GameObject target)
        {
            Continent continent = BundleOffer.Current.GetContinentAt((int)s_worldPoint.x, (int)s_worldPoint.y) ?? PlayerState.Current.MainCity.Continent;
            Vector2 at = continent.GetMapPosition(s_worldPoint);
            CityRelocateDialog.Open(new Rect(Screen.width / 2f, Screen.height / 2f, 0f, 0f), new MapCellPlaceholder { MapCellPlaceHolder = ServiceHub.Model.MapCell.Create(0, Mathf.RoundToInt(at.x), Mathf.RoundToInt(at.y), 1, continent.ID) });
        }

        protected override void _DisposeInternal()
        {
            s_current = null;
            miniMap.Dispose();
            arena.Dispose();
            MapViewManager.Instance.RemoveMapCellsListener(OnMapCellsChanged);
            UpdateManager.UnregisterCallback(badges, UpdateManager.UpdateGroup.eGUI);
            badges.Dispose();
            UpdateManager.UnregisterCallback(armies, UpdateManager.UpdateGroup.eGUI);
            Object.Destroy(hud);
            city.Dispose();
        }

        /// <summary>
        /// Shows the first quest; its action, on a finished quest or not, claims the reward (RewardClaim): the
        /// server refuses an unfinished one, and its push 704 brings the player's state again after a claim.
        /// </summary>
        private static void _OnQuests(GameObject button)
        {
            QuestList quests = PlayerState.Current.Quests;
            if (quests == null || quests.Quests == null || quests.Quests.Length == 0)
                return;
            QuestDialog dialog = QuestDialog.Create(new Rect(Screen.width / 2f, Screen.height / 2f, 0f, 0f), 0);
            dialog.OnConfirm = dialog.OnCancel = index =>
                new Request118Handler().Send(new MoveRequest { PlayerId = PlayerState.Current.PlayerId, mpl = index }).SetCallback((reply, change) =>
                {
                    if (!BaseResponse.SUCCESS(reply))
                        MessageBox2.ShowBriefly((ServerErrorCode)reply.Error.Id);
                });
        }

        /// <summary>The standings of the first timed event of the events cache, which is filled first.</summary>
        private static void _OnRanking(GameObject button)
        {
            _WithEvents(() =>
            {
                TimedEventInfo[] events = EventStatCache.Instance.Events;
                if (events.Length > 0)
                    RankingDialog.Create(events[0].Id, events[0].Timing.Category, Localization.Get(events[0].Name), false);
            });
        }

        /// <summary>Fills the events cache from the server (a refusal leaves it as it is), then goes on.</summary>
        private static void _WithEvents(System.Action then)
        {
            new RequestBuilder().Send(new EventsRequest()).SetCallback((reply, change) =>
            {
                if (BaseResponse.SUCCESS(reply))
                    EventStatCache.Instance.LoadFromResponse(reply);
                then();
            });
        }

        private static void _OnNotices(GameObject button)
        {
            new NoticeFetchRequest().Send(new AlphaRecord()).SetCallback((reply, change) =>
            {
                if (BaseResponse.SUCCESS(reply) && !string.IsNullOrEmpty(reply.Message))
                    NotificationDialog.Show(reply.Message);
            });
        }

        /// <summary>
        /// The HUD's badges, each following its count in the player's NotificationBadgeModel; the model is
        /// made again when the player's state is replaced.
        /// </summary>
        private sealed class Badges : IUpdatable
        {
            private readonly BadgeCounter mail, events;
            private PlayerState player;
            private NotificationBadgeModel model;

            public Badges(GameObject hud)
            {
                mail = new BadgeCounter(hud.GetChild("Mail", "Badge"));
                events = new BadgeCounter(hud.GetChild("Events", "Badge"));
            }

            public void OnUpdate()
            {
                if (player == PlayerState.Current)
                    return;
                if (model != null)
                    model.Dispose();
                player = PlayerState.Current;
                model = new NotificationBadgeModel(player);
                model.PropertyChanged += (sender, e) => Show();
                Show();
            }

            /// <summary>Unhooks the model from the player's state when the scene goes.</summary>
            public void Dispose()
            {
                if (model != null)
                    model.Dispose();
            }

            private void Show()
            {
                mail.SetCount(model.MailCount);
                events.SetCount(model.EventCount);
            }
        }
    }
}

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
        private BuildingSystemView city;
        private Badges badges;

        /// <summary>The world point at the centre of the map view.</summary>
        private static Vector2 s_worldPoint;

        public static Vector2 nwd()
        {
            return s_worldPoint;
        }

        /// <summary>Centres the map view on the continent's map position.</summary>
        public static void nwd(Continent continent, Vector2 mapPosition)
        {
            s_worldPoint = continent.GetWorldPosition(mapPosition);
        }

        public static void JumpTo(Continent continent, Vector2 mapPosition)
        {
            nwd(continent, mapPosition);
        }

        public static void FocusToMapPoint(Continent continent, Vector2 mapPosition)
        {
            nwd(continent, mapPosition);
        }

        /// <summary>Centres the map view on the region that holds the map position.</summary>
        public static void FocusToRegion(Continent continent, Vector2 mapPosition)
        {
            nwd(continent, (Vector2)continent.GetBlockRectangle((int)mapPosition.x, (int)mapPosition.y).CenterF);
        }

        protected internal override void _Load()
        {
            hud = PrefabUtils.AddPrefabChild("Scene/MainHUD", DialogHelper.GetRootObject());
            city = new BuildingSystemView(DialogHelper.GetRootObject());
            hud.GetChild<UILabel>("PlayerName").text = PlayerState.Current.Name;
            UIEventListener.Get(hud.GetChild("Items")).onClick = sender => ItemListDialog3.Open(new RewardKind { Items = PlayerState.Current.cpm.ToArray() });
            // The bonuses are listed from the guild's table of the game data.
            UIEventListener.Get(hud.GetChild("Bonuses")).onClick = sender =>
            {
                if (GuildData.Current == null)
                    return;
                ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue();
                new BonusPanel(host.DialogObject, host);
            };
            hud.GetEventListener("Events").onClick = sender => EventsDialog.OpenDefault();
            hud.GetEventListener("Quests").onClick = _OnQuests;
            hud.GetEventListener("Notices").onClick = _OnNotices;
            new ExternalLinksControl(hud);
            badges = new Badges(hud);
            UpdateManager.RegisterCallback(badges, UpdateManager.UpdateGroup.eGUI);
            // The coat of arms tables come with the game data.
            if (DailyDeals.Current != null)
            {
                EmblemPreview emblem = new EmblemPreview(hud.GetChild("Emblem"));
                emblem.dvh(CoatOfArms.Unpack(PlayerState.Current.CoA));
                UIEventListener.Get(hud.GetChild("Emblem")).onClick = sender => EmblemPickerDialog.Open(PlayerState.Current.CoA).OnDialogClosed += dialog =>
                {
                    PlayerState.Current.CoA = ((EmblemPickerDialog)dialog).GetConfirmedEmblem().Pack();
                    emblem.dvh(CoatOfArms.Unpack(PlayerState.Current.CoA));
                };
            }
        }

        protected override void _DisposeInternal()
        {
            UpdateManager.UnregisterCallback(badges, UpdateManager.UpdateGroup.eGUI);
            Object.Destroy(hud);
            city.Dispose();
        }

        /// <summary>
        /// Shows the first quest; its action claims the reward (RewardClaim), and the server's push 704
        /// then brings the player's state again.
        /// </summary>
        private static void _OnQuests(GameObject button)
        {
            QuestList quests = PlayerState.Current.Quests;
            if (quests == null || quests.Quests == null || quests.Quests.Length == 0)
                return;
            QuestDialog.Create(new Rect(Screen.width / 2f, Screen.height / 2f, 0f, 0f), 0).OnConfirm = index =>
                new Request118Handler().fob(new MoveRequest { mpd = PlayerState.Current.coy, mpl = index }).foa((reply, change) =>
                {
                    if (!BaseResponse.SUCCESS(reply))
                        MessageBox2.cfz((ServerErrorCode)reply.Error.Id);
                });
        }

        private static void _OnNotices(GameObject button)
        {
            new NoticeFetchRequest().fob(new AlphaRecord()).foa((reply, change) =>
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

            private void Show()
            {
                mail.SetCount(model.MailCount);
                events.SetCount(model.EventCount);
            }
        }
    }
}

using Mineria.GUI;
using UnityEngine;

namespace ServiceHub.GUI.Dialog
{
    /// <summary>
    /// A guild's page: its profile (name, leader, donations) and its members, as the server sends the guild
    /// (Data). A tap on a member opens what the player may do with them; the player's own guild takes
    /// donations.
    /// </summary>
    public sealed class GuildDialog : UIDialog
    {
        private ContinentData guild;
        private GuildProfile profile;

        public GuildInfo Data { get; private set; }

        protected void _InitializeDialog(ContinentData guild)
        {
            _backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
            this.guild = guild;
            DialogObject.GetChild<UILabel>("Name").text = string.Format("[{0}] {1}", guild.ShortCode, guild.Name);
            DialogObject.GetChild<UILabel>("Leader").text = guild.Leader;
            DialogObject.GetChild<UILabel>("Members").text = guild.MemberCount.ToString();
            profile = new GuildProfile(guild, DialogObject.GetChild("Profile"));
            GameObject donate = DialogObject.GetChild("Profile", "Donate");
            donate.SetActive(PlayerState.Current.GuildInfo != null && PlayerState.Current.GuildInfo.gid == guild.gid);
            UIEventListener.Get(donate).onClick = go => GuildDonationDialog.Create(new Rect(Screen.width / 2f, Screen.height / 2f, 200f, 60f), profile);
            new GuildSyncMessage().Send(new AlphaRecord { Key = guild.gid.ToString() }).SetCallback(OnGuildReceived);
        }

        protected void _InitializeDialog(ContinentData guild, string messageKey)
        {
            _backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
            if (guild != null)
                _InitializeDialog(guild);
            DialogObject.GetChild<UILabel>("Message").text = Localization.Get(messageKey);
        }

        private void OnGuildReceived(BetaRecord reply, PropertyChange connection)
        {
            if (IsDisposed || !BaseResponse.SUCCESS(reply))
                return;
            Data = reply.Guild;
            GameObject list = DialogObject.GetChild("MemberList");
            for (int i = 0; i < Data.Members.Count; i++)
            {
                ListEntry member = Data.Members[i];
                GameObject row = PrefabUtils.AddPrefabChild("Guild/MemberRow", list);
                row.name = member.Name;
                row.transform.localPosition = new Vector3(0f, -60f * i, 0f);
                row.GetChild<UILabel>("Name").text = member.Name;
                row.GetChild<UILabel>("Rank").text = member.GuildRank.ToString();
                Vector3 at = row.transform.position;
                UIEventListener.Get(row).onClick = go => GuildMemberDialog.Create(new Rect(Screen.width / 2f + at.x, Screen.height / 2f + at.y - 30f, 300f, 60f), member, this);
            }
        }

        /// <summary>Shows the member's rank on their row again (a rank change).</summary>
        public void ShowRank(ListEntry member)
        {
            if (!IsDisposed)
                DialogObject.GetChild<UILabel>("MemberList", member.Name, "Rank").text = member.GuildRank.ToString();
        }

        /// <summary>
        /// Takes a member who left off the page while it is open: out of Data, the row gone, the rows below it moved up.
        /// </summary>
        public void RemoveMember(ListEntry member)
        {
            int index = Data.Members.IndexOf(member);
            if (index < 0 || IsDisposed)
                return;
            Data.Members.RemoveAt(index);
            DialogObject.GetChild<UILabel>("Members").text = Data.Members.Count.ToString();
            Transform list = DialogObject.GetChild("MemberList").transform;
            Object.DestroyImmediate(list.GetChild(index).gameObject);
            for (int i = index; i < list.childCount; i++)
                list.GetChild(i).localPosition = new Vector3(0f, -60f * i, 0f);
        }

        /// <summary>
        /// The member's profile: their stats beside the player's own.
        /// </summary>
        public void ShowPlayerPublicProfile(ListEntry member)
        {
            ArenaMessageBuilder.Open(Host, new PlayerState { lid = member.lord, Name = member.Name });
        }

        /// <summary>
        /// Opens the guild's page inside the host's dialog, or on the UI root without one.
        /// </summary>
        public static GuildDialog Show(IHostingDialog host, ContinentData guild)
        {
            return CreateDialog<GuildDialog>(host == null ? DialogHelper.GetRootObject() : host.Dialog.DialogObject, "Guild/GuildDialog", guild);
        }

        /// <summary>
        /// Opens the guild's page (none for a null guild) with the message of the key on it.
        /// </summary>
        public static GuildDialog Show(IHostingDialog host, ContinentData guild, string messageKey)
        {
            return CreateDialog<GuildDialog>(host == null ? DialogHelper.GetRootObject() : host.Dialog.DialogObject, "Guild/GuildDialog", guild, messageKey);
        }
    }
}

using Mineria.GUI;

namespace ServiceHub.GUI.Dialog
{
    /// <summary>
    /// A guild's page: its name, leader and number of members.
    /// </summary>
    public sealed class GuildDialog : UIDialog
    {
        private ContinentData guild;

        protected void _InitializeDialog(ContinentData guild)
        {
            _backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
            this.guild = guild;
            DialogObject.GetChild<UILabel>("Name").text = string.Format("[{0}] {1}", guild.ShortCode, guild.Name);
            DialogObject.GetChild<UILabel>("Leader").text = guild.Leader;
            DialogObject.GetChild<UILabel>("Members").text = guild.MemberCount.ToString();
        }

        protected void _InitializeDialog(ContinentData guild, string messageKey)
        {
            _backgroundMode = BackgroundMode.BlockedAndTapToDismiss;
            if (guild != null)
                _InitializeDialog(guild);
            DialogObject.GetChild<UILabel>("Message").text = Localization.Get(messageKey);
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

namespace ServiceHub.Model
{
    /// <summary>
    /// A player as others see them (a mail's sender, another city's lord), as the server sends it.
    /// </summary>
    public sealed class LordInfo
    {
        /// <summary>
        /// These letters are the keys used on the wire; a field can be renamed, but its letter must
        /// stay the same.
        /// </summary>
        [Column("A")]
        public long UserID;

        [Column("B")]
        public string Name;

        [Column("C")]
        public int VIPLevel;

        [Column("D")]
        public int Faction;

        [Column("E")]
        public GuildInfo GuildInfo;

        [Column("F")]
        public global::Continent Continent;

        [Column("G")]
        public bool IsSystemAccount;

        [Column("H")]
        public string PortraitPrefab;

        /// <summary>The lord's city cell.</summary>
        public int X;
        /// <summary>
        /// With no [Column], X and Y go on the wire under their own names.
        /// </summary>
        public int Y;

        public string FactionSymbol
        {
            // For example, Faction 2 gives "FactionSymbol2".
            get { return "FactionSymbol" + Faction; }
        }

        public string NameWithShortCode
        {
            // With no guild, this is the bare name. A guild with short code "AB" gives "[AB]"
            // before the name.
            get { return GuildInfo == null ? Name : string.Format("[{0}]{1}", GuildInfo.ShortCode, Name); }
        }

        public string NameWithGuild
        {
            get { return GuildInfo == null ? Name : string.Format("{0} ({1})", Name, GuildInfo.Name); }
        }

        public static LordInfo FromUser(PlayerState user)
        {
            // Only these five members are filled. VIPLevel, Power, Honor and the portrait keep
            // their defaults, and IsCached stays false.
            return new LordInfo { UserID = user.lid, Name = user.Name, Faction = user.Faction, GuildInfo = user.GuildInfo, Continent = user.Continent };
        }

        [Column("I")]
        public long Power;
        [Column("J")]
        public long Honor;
        /// <summary>Whether the lord's details have come from the server.</summary>
        public bool IsCached;

        public string FactionName
        {
            get { return PlayerState.GetFactionName(Faction); }
        }

        public string MediumFactionIcon
        {
            get { return PlayerState.GetFactionIconPrefab(Faction); }
        }
}
}

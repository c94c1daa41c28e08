using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mineria.Network;
using Mineria.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// Guilds, mail and other players, through the first commit's dialogs against the server stand-in.
/// </summary>
[Collection("Engine frame loop")]
public class SocialTests
{
    [Fact]
    public void JoinButtonOfAnOpenGuildMakesThePlayerItsMember()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("social-join", port);
            // Faction 1 matches the faction of the guild passed to the dialog below.
            PlayerState.Current = new PlayerState { PlayerId = "p1", Name = "Player", Faction = 1 };
            // The stand-in's guild 7 lets players in at once (join type 0).
            GuildJoinDialog dialog = GuildJoinDialog.Open(new Rect(0f, 0f, 100f, 40f), new ContinentData { gid = 7, JoinType = 0, Faction = 1 }, null);
            // The first button is the join button.
            TestHost.Click(dialog.DialogObject.GetChild("Buttons").transform.GetChild(0).gameObject);
            // GuildInfo is set only when the server's reply arrives, so it marks the join as done.
            TestHost.RunFramesUntil(() => PlayerState.Current.GuildInfo != null);
            Assert.True(dialog.IsDisposed);
            Assert.Equal(7L, PlayerState.Current.GuildInfo.gid);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void StatsOfAnotherPlayerShowBesideThePlayersOwn()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("social-stats", port);
            PlayerState.Current = new PlayerState { PlayerId = "p1", Name = "Player", Faction = 1 };
            ArenaMessageBuilder dialog = ArenaMessageBuilder.Open(null, new PlayerState { lid = 2, Name = "Neighbour" });
            Func<UILabel[]> labels = () => dialog.DialogObject.GetComponentsInChildren<UILabel>();
            // CompareValue fills only once the other player's stats arrive, so the test waits for
            // text before checking both rows.
            TestHost.RunFramesUntil(() => Array.Exists(labels(), label => label.name == "CompareValue" && label.text.Length > 0));
            // The first row pairs the lord levels: 3 for the player, 5 for player 2 in the stand-in's world.
            Assert.Contains(labels(), label => label.name == "Value" && label.text == "3");
            Assert.Contains(labels(), label => label.name == "CompareValue" && label.text == "5");
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void MailReadStaysReadAfterARestartOfClientAndServer()
    {
        // The read marks start afresh, so the message below begins unread and only this test's
        // mark makes it read.
        MessageMarks.SaveNew();
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        // The id is declared outside the first try so the second server's half can look the
        // message up.
        long id;
        try
        {
            TestHost.Connect("social-mail", port);
            TestHost.TakeState();
            MessageEntry received = Array.Find(PlayerState.Current.Mail.Inbox, message => !message.IsSent);
            Assert.False(received.IsRead);
            id = received.id;
            // The mark is set on the client only. The second half shows it survives a new server
            // whose world file has the message unread.
            received.IsRead = true;
            PlayerState.Current.Mail.Send(received.sender, "Re", "Thanks");
            // The sent reply joins the inbox flagged IsSent, so two entries means the received
            // message plus the reply.
            TestHost.RunFramesUntil(() => PlayerState.Current.Mail.Inbox.Length == 2);
            Assert.Contains(PlayerState.Current.Mail.Inbox, message => message.IsSent && message.text == "Thanks" && message.sender.UserID == 2);
        }
        finally
        {
            server.Stop();
        }
        // A new server starts from its world file, where the message is unread.
        port = TestHost.FreePort();
        server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("social-mail-again", port);
            TestHost.TakeState();
            Assert.True(Array.Find(PlayerState.Current.Mail.Inbox, message => message.id == id).IsRead);
            // No unread left means the received message was the only unread one.
            Assert.Equal(0, PlayerState.Current.Mail.InboxUnreadCount);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void DonationsSpendAndRaiseTheGuildsPointsUntilTheClocksLimit()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("social-donate", port);
            TestHost.TakeState();
            // Donating needs membership, so the player joins guild 7 first.
            ContinentData.RequestJoin(new ContinentData { gid = 7 }, null);
            TestHost.RunFramesUntil(() => PlayerState.Current.GuildInfo != null);
            ContinentData guild = Listed(7);
            // The stand-in allows 2 donations a clock; option 1 spends 500 crystal, option 3 6000 gold of the city's 5000.
            GameObject page = PrefabUtils.LoadInstance("Guild/Profile");
            GuildDonationDialog dialog = GuildDonationDialog.Create(new Rect(0f, 0f, 100f, 40f), new GuildProfile(guild, page));
            Func<int, GameObject> button = index => dialog.DialogObject.GetChild("Buttons").transform.GetChild(index).gameObject;
            // Option 3 costs more gold than the city holds. It is refused and the gold stays at
            // 5000.
            TestHost.Click(button(2));
            Assert.True(Shows("ERROR_NOT_ENOUGH_RESOURCE"));
            Assert.Equal(5000, PlayerState.Current.MainCity.Gold);
            TestHost.Click(button(0));
            TestHost.Click(button(0));
            Assert.False(Shows("ERROR_GUILD_DONATION_IN_COOLDOWN"));
            // The profile shows the guild's points with the two donations' 10 each.
            Assert.Equal("20", page.GetChild<UILabel>("Points").text);
            // A third donation goes past the limit of 2.
            TestHost.Click(button(0));
            Assert.True(Shows("ERROR_GUILD_DONATION_IN_COOLDOWN"));
            // 2000 crystal is left after two donations of 500. The refused third spends nothing.
            Assert.Equal(2000, PlayerState.Current.MainCity.Crystal);
            dialog.CloseDialog();
            // The server's points for research 0 must reach the same 20 the profile showed.
            TestHost.RunFramesUntil(() => Listed(7).Researches[0].Points == 20);
            Assert.Equal(20, Listed(7).Researches[0].Points);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            server.Stop();
        }
    }

    [Fact]
    public void AnOfficerPromotesAMemberAndAChangeTheRankNoLongerPermitsIsRefused()
    {
        int port = TestHost.FreePort();
        GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
        GameServer.Server server = new GameServer.Server(world, port);
        try
        {
            ServiceHub.GUI.Dialog.GuildDialog guild = JoinAsOfficer("social-rank", port);
            // This is the server's own member object, so its Rank changes as soon as the server
            // applies a request.
            GameServer.Member recruit = world.Guild.Members.Find(member => member.PlayerId == "p4");
            Action<int> changeRank = choice =>
            {
                TestHost.Click(guild.DialogObject.GetChild("MemberList", "Recruit"));
                // Gift, view, message, then change rank; the ranks offered are 3, 2, 1, 0.
                TestHost.Click(DialogHelper.GetRootObject().GetChild("GildMemberDialog(Clone)", "Buttons").transform.GetChild(3).gameObject);
                TestHost.Click(DialogHelper.GetRootObject().GetChild("Selection(Clone)", "Choices").transform.GetChild(choice).gameObject);
                // The closed dialogs go at the end of the frame.
                Engine.Tick(1f / 30f);
            };
            // Choice 0 offers rank 3.
            changeRank(0);
            TestHost.RunFramesUntil(() => recruit.Rank == 3);
            Assert.Equal(3, recruit.Rank);
            // The officers lose the right on the server while the guild's page still shows the old ranks.
            world.Guild.RankPermissions[4] = 0;
            // Choice 1 asks for rank 2, which the server must now refuse.
            changeRank(1);
            TestHost.RunFramesUntil(() => Shows("ERROR_GUILD_NO_PERMISSION"));
            Assert.True(Shows("ERROR_GUILD_NO_PERMISSION"));
            // The refused change leaves the rank unchanged.
            Assert.Equal(3, recruit.Rank);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            server.Stop();
        }
    }

    [Fact]
    public void AnOfficerRemovesAMemberOfLowerRankWhoLeavesTheList()
    {
        int port = TestHost.FreePort();
        GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
        GameServer.Server server = new GameServer.Server(world, port);
        try
        {
            ServiceHub.GUI.Dialog.GuildDialog guild = JoinAsOfficer("social-kick", port);
            TestHost.Click(guild.DialogObject.GetChild("MemberList", "Recruit"));
            // Gift, view, message, change rank, then remove; the removal asks to be confirmed.
            TestHost.Click(DialogHelper.GetRootObject().GetChild("GildMemberDialog(Clone)", "Buttons").transform.GetChild(4).gameObject);
            TestHost.Click(DialogHelper.GetRootObject().GetChild("ConfirmDialog2(Clone)", "Yes"));
            // The guild had three members; two remain after the removal.
            TestHost.RunFramesUntil(() => guild.Data.Members.Count == 2);
            Assert.DoesNotContain(world.Guild.Members, member => member.PlayerId == "p4");
            Transform rows = guild.DialogObject.GetChild("MemberList").transform;
            // Rows are named after the players and listed in this order.
            Assert.Equal(new[] { "Neighbour", "Player" }, new[] { rows.GetChild(0).name, rows.GetChild(1).name });
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            server.Stop();
        }
    }

    [Fact]
    public void AGuildRowOfThePlayersOwnContinentHasNoContinentPrefix()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("social-row", port);
            TestHost.TakeState();
            // The row's text depends on DailyDeals.Current, loaded here from the same world file
            // the server reads.
            DailyDeals.Current = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json")).CoatOfArms;
            GuildListItem row = new GuildListItem(new GameObject("List")) { Data = Listed(7) };
            // The expected text has no continent prefix because guild 7 is on the player's own
            // continent.
            Assert.Equal("S_24_004_005", row.UIObject.GetChild<UILabel>("Label_GuildInfo").text);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void TheHeroesShortcutOfTheCitysBadgesOpensTheHero()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("social-badges", port);
            PlayerState.Current = TestHost.Login();
            // Bit 2 alone: the heroes button, counting the player's one hero.
            LordBadgeDialog badges = LordBadgeDialog.ShowFullScreen(2, ServiceHub.Model.LordInfo.FromUser(PlayerState.Current));
            GameObject heroes = badges.DialogObject.GetChild("ScrollArea", "fullarea").transform.GetChild(0).gameObject;
            // The player has one hero.
            Assert.Equal("1", heroes.GetChild<UILabel>("Badge", "count").text);
            TestHost.Click(heroes);
            Assert.NotNull(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(HeroInfoDialog)));
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            server.Stop();
        }
    }

    /// <summary>
    /// Joins the stand-in's guild 7, which takes new members as officers (rank 4), who may change and remove lower
    /// ranks; the guild's page with its members listed.
    /// </summary>
    private static ServiceHub.GUI.Dialog.GuildDialog JoinAsOfficer(string name, int port)
    {
        TestHost.Connect(name, port);
        TestHost.TakeState();
        ContinentData.RequestJoin(new ContinentData { gid = 7 }, null);
        TestHost.RunFramesUntil(() => PlayerState.Current.GuildInfo != null);
        ServiceHub.GUI.Dialog.GuildDialog guild = ServiceHub.GUI.Dialog.GuildDialog.Show(null, Listed(7));
        // Data arrives with the server's reply, after Show returns.
        TestHost.RunFramesUntil(() => guild.Data != null);
        return guild;
    }

    /// <summary>The guild as the server lists it now.</summary>
    private static ContinentData Listed(long gid)
    {
        ContinentData listed = null;
        // The guild is asked for by its gid as a string key. The callback keeps the reply's
        // primary target.
        new GuildSyncMessage().Send(new AlphaRecord { Key = gid.ToString() }).SetCallback((reply, change) => listed = reply.PrimaryTarget);
        TestHost.RunFramesUntil(() => listed != null);
        return listed;
    }

    private static bool Shows(string text)
    {
        // Every label under the root is searched, so text in any open dialog counts.
        return Array.Exists(DialogHelper.GetRootObject().GetComponentsInChildren<UILabel>(), label => label.text == text);
    }

}

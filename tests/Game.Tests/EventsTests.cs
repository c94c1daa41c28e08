using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mineria.GUI;
using Mineria.Network;
using Mineria.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// Events, quests and notifications, through the first commit's dialogs against the server stand-in.
/// </summary>
[Collection("Engine frame loop")]
public class EventsTests
{
    [Fact]
    public void TheHudsQuestsClaimsTheFinishedQuestAndTheServerRefusesTheUnfinishedOneAfterIt()
    {
        // Each test starts its own server on a free port and stops it in finally, so a failed
        // assertion leaves no listener behind.
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        try
        {
            GameObject hud = TestHost.EnterMainScene(scene, port);
            // The stand-in's first quest is done (3 of 3) and gives 2 of item 300, of which the city holds 2; the second is not (1 of 5).
            Action claimFirst = () =>
            {
                TestHost.Click(hud.GetChild("Quests"));
                // The quest dialog's first button claims the first quest in the list.
                TestHost.Click(((QuestDialog)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(QuestDialog))).DialogObject.GetChild("Buttons").transform.GetChild(0).gameObject);
            };
            claimFirst();
            // The 2 held plus the 2 given make 4. The wait reads the server's state; the assertion
            // reads the client's.
            TestHost.RunFramesUntil(() => TestHost.TakeState().GetItemCount(300) == 4);
            Assert.Equal(4, PlayerState.Current.GetItemCount(300));
            // The claimed quest leaves the list, so the one left is the unfinished one.
            Assert.False(Assert.Single(PlayerState.Current.Quests.Quests).IsCompleted);
            // The same tap now reaches the unfinished quest, which the server refuses, so the
            // count stays at 4.
            claimFirst();
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)) != null);
            Assert.Equal(ServerErrorText.Get(ServerErrorCode.ERROR_UNKNOWN), ((MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2))).DialogObject.GetChild<UILabel>("Message").text);
            Assert.Equal(4, TestHost.TakeState().GetItemCount(300));
        }
        finally
        {
            // Everything opened is torn down, because the next test in this collection shares the
            // frame loop and the UI root.
            Mineria.GUI.UIDialog.CloseAll();
            scene.Dispose();
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    [Fact]
    public void ASecondClaimOfTheReferralRewardShowsTheServersError()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("events-referral", port);
            PlayerState.Current = TestHost.Login();
            TestHost.Click(ReferralInfoDialog.Open().DialogObject.GetChild("Confirm"));
            ItemListDialog3 reward = (ItemListDialog3)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ItemListDialog3));
            // The reward list has rows only once the server's reply has arrived, so the check for
            // no error box comes after it.
            TestHost.RunFramesUntil(() => reward.DialogObject.GetComponentInChildren<VirtualizedListView>().transform.childCount > 0);
            Assert.Null(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)));
            // A second claim of the same reward must be refused by the server.
            TestHost.Click(ReferralInfoDialog.Open().DialogObject.GetChild("Confirm"));
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)) != null);
            Assert.Equal(ServerErrorText.Get(ServerErrorCode.ERROR_UNKNOWN), ((MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2))).DialogObject.GetChild<UILabel>("Message").text);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            server.Stop();
        }
    }

    [Fact]
    public void TheHudsRankingReferralGiftReferralsAndHelpShowWhatTheServerGives()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        // Console output is captured below to see the help page being opened; the saved writer
        // goes back in finally.
        System.IO.TextWriter console = Console.Out;
        try
        {
            GameObject hud = TestHost.EnterMainScene(scene, port);
            Func<Type, string[]> names = type => UIDialog.GetFirstDialogOfType(type).DialogObject.GetComponentsInChildren<UILabel>().Where(label => label.name == "Name").Select(label => label.text).ToArray();
            // Event e1's standings, best first.
            TestHost.Click(hud.GetChild("Ranking"));
            // The dialog exists before its rows arrive, so the wait also needs both names.
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(RankingDialog)) != null && names(typeof(RankingDialog)).Length == 2);
            Assert.Equal(new[] { "Lord p2", "Lord p3" }, names(typeof(RankingDialog)));
            TestHost.Click(hud.GetChild("ReferralGift"));
            Assert.Equal(new[] { "item_300", "item_1002" }, names(typeof(ReferralGiftDialog)));
            TestHost.Click(hud.GetChild("Referrals"));
            TestHost.RunFramesUntil(() => names(typeof(ServiceHub.GUI.Dialog.FullScreenDialog)).Length == 2);
            // The referrals are sorted here, since their order is not part of the check.
            Assert.Equal(new[] { "Lord p3", "Lord p4" }, names(typeof(ServiceHub.GUI.Dialog.FullScreenDialog)).OrderBy(name => name));
            System.IO.StringWriter output = new System.IO.StringWriter();
            Console.SetOut(output);
            TestHost.Click(hud.GetChild("Help"));
            // The help page reports itself on the console when opened; the wait ends once that
            // line is written.
            TestHost.RunFramesUntil(() => output.ToString().Contains("UniWebView"));
            Assert.Contains("UniWebView https://help.example.com/ ", output.ToString());
        }
        finally
        {
            Console.SetOut(console);
            Mineria.GUI.UIDialog.CloseAll();
            scene.Dispose();
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    [Fact]
    public void OpeningAnEventsGroupJoinsThePlayerToIt()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("events-group", port);
            PlayerState.Current = new PlayerState { PlayerId = "p1" };
            // The player is not in event e1's group yet, so the dialog asks to join it (mode 0).
            GroupPickerDialog.Open("p1", "e1");
            // GetEvent can return null until the server's reply arrives, hence the null check in
            // the wait.
            TestHost.RunFramesUntil(() => EventStatCache.Instance.GetEvent("e1") != null && EventStatCache.Instance.GetEvent("e1").ContainsTag("p1"));
            Assert.True(EventStatCache.Instance.GetEvent("e1").ContainsTag("p1"));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void MailBadgeFollowsTheUnreadMailCount()
    {
        PlayerState player = new PlayerState { PlayerId = "p1" };
        NotificationBadgeModel model = new NotificationBadgeModel(player);
        BadgeCounter badge = new BadgeCounter(PrefabUtils.LoadInstance("Badge"));
        // The badge follows the model only through this handler.
        model.PropertyChanged += (sender, e) => badge.SetCount(model.MailCount);
        // The sent message is not counted, so one of the two shows.
        player.Mail.Inbox = new[] { new MessageEntry(), new MessageEntry { IsSent = true } };
        Assert.Equal(1, badge.GetCount());
        player.Mail.Inbox = new MessageEntry[0];
        Assert.Equal(0, badge.GetCount());
        model.Dispose();
    }

    [Fact]
    public void SigningUpForTheArenaTurnsTheButtonToTheSignupCountdown()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        // A fresh preferences file for each run keeps preferences stored by other runs out of this
        // one. It is cleared in finally.
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "EventsTests-" + Guid.NewGuid() + ".json"));
        ArenaStatusButton button = null;
        try
        {
            TestHost.Connect("events-arena", port);
            // Signed in as the login chain does, so that the server's push 704 reaches this connection.
            PropertyChange.GetCurrent().RegisterHandler(704, () => new Push704Handler());
            // Null means the login is not yet answered; the wait below ends when the callback sets
            // it.
            PlayerState.Current = null;
            new LoginCommand().Send(new MoveRequest { PlayerId = "p1" }).SetCallback((reply, connection) =>
            {
                PlayerState.Current = reply.Player;
                PropertyChange.GetCurrent().SetDeviceKey(reply.DeviceKey);
            });
            TestHost.RunFramesUntil(() => PlayerState.Current != null);
            GameObject buttonObject = PrefabUtils.LoadInstance("Arena");
            button = new ArenaStatusButton(buttonObject);
            UILabel value = buttonObject.GetChild<UILabel>("Value");
            // The day's bubble asks first; its yes goes on as a tap, which asks to sign up.
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ConfirmDialog2)) != null);
            Assert.Equal("mainmenu_soloarenasignup", value.text);
            // The first Yes answers the day's bubble; the second confirms the sign-up it leads to.
            TestHost.Click(((ConfirmDialog2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ConfirmDialog2))).DialogObject.GetChild("Yes"));
            TestHost.Click(((ConfirmDialog2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ConfirmDialog2))).DialogObject.GetChild("Yes"));
            TestHost.RunFramesUntil(() => PlayerState.Current.IsArenaSignedUp);
            TestHost.RunFramesUntil(() => value.text != "mainmenu_soloarenasignup");
            Assert.True(PlayerState.Current.IsArenaSignedUp);
            // Once signed up, the button shows the sign-up countdown, which starts below an hour.
            Assert.StartsWith("59m", value.text);
        }
        finally
        {
            button?.Dispose();
            Mineria.GUI.UIDialog.CloseAll();
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", null);
            server.Stop();
        }
    }
}

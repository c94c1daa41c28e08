using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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
    public void ClaimingACompletedQuestGivesItsRewardToThePlayer()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("events-quest", port);
            // The stand-in's first quest is done (3 of 3) and gives 2 of item 300, of which the city holds 2.
            PlayerState.Current = new PlayerState { coy = "p1", Quests = new QuestList { Quests = new[] { new Quest { definition = new RawRecord(), currentCount = 3, targetCount = 3 } } } };
            QuestDialog dialog = QuestDialog.Create(new Rect(0f, 0f, 100f, 40f), 0);
            dialog.OnConfirm = index => new Request118Handler().fob(new MoveRequest { mpd = "p1", mpl = index }).foa((reply, change) => PlayerState.Current.crp(0, null));
            TestHost.Click(dialog.DialogObject.GetChild("Buttons").transform.GetChild(0).gameObject);
            TestHost.RunFramesUntil(() => PlayerState.Current.omg(300) == 4);
            Assert.True(dialog.IsDisposed);
            Assert.Equal(4, PlayerState.Current.omg(300));
            Assert.Empty(PlayerState.Current.Quests.Quests);
        }
        finally
        {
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
            PlayerState.Current = new PlayerState { coy = "p1" };
            // The player is not in event e1's group yet, so the dialog asks to join it (mode 0).
            GroupPickerDialog.Open("p1", "e1");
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
        PlayerState player = new PlayerState { coy = "p1" };
        NotificationBadgeModel model = new NotificationBadgeModel(player);
        BadgeCounter badge = new BadgeCounter(PrefabUtils.LoadInstance("Badge"));
        model.PropertyChanged += (sender, e) => badge.SetCount(model.MailCount);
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
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "EventsTests-" + Guid.NewGuid() + ".json"));
        ArenaStatusButton button = null;
        try
        {
            TestHost.Connect("events-arena", port);
            // Signed in as the login chain does, so that the server's push 704 reaches this connection.
            PropertyChange.pgp().kky(704, () => new wv());
            PlayerState.Current = null;
            new ze().fob(new MoveRequest { mpd = "p1" }).foa((reply, connection) =>
            {
                PlayerState.Current = reply.ddc;
                PropertyChange.pgp().kkz(reply.ddi);
            });
            TestHost.RunFramesUntil(() => PlayerState.Current != null);
            GameObject buttonObject = PrefabUtils.LoadInstance("Arena");
            button = new ArenaStatusButton(buttonObject);
            UILabel value = buttonObject.GetChild<UILabel>("Value");
            // The day's bubble asks first; its yes goes on as a tap, which asks to sign up.
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ConfirmDialog2)) != null);
            Assert.Equal("mainmenu_soloarenasignup", value.text);
            TestHost.Click(((ConfirmDialog2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ConfirmDialog2))).DialogObject.GetChild("Yes"));
            TestHost.Click(((ConfirmDialog2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ConfirmDialog2))).DialogObject.GetChild("Yes"));
            TestHost.RunFramesUntil(() => PlayerState.Current.IsArenaSignedUp);
            TestHost.RunFramesUntil(() => value.text != "mainmenu_soloarenasignup");
            Assert.True(PlayerState.Current.IsArenaSignedUp);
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

using System.ComponentModel;
using System.Linq;
using Mineria.Data;
using ServiceHub.Model;

/// <summary>
/// The player's mail, received and sent. A message read or starred here is marked so on the server; the
/// read marks are kept on the device too (MessageMarks).
/// </summary>
public sealed class Mail : ObservableEntity
{
    public const string _MemberProperty_Inboxunreadcount = "InboxUnreadCount";
    private MessageEntry[] inbox = new MessageEntry[0];

    public MessageEntry[] Inbox
    {
        get { return inbox; }
        set
        {
            foreach (MessageEntry message in inbox)
                message.PropertyChanged -= OnMessageChanged;
            inbox = value ?? new MessageEntry[0];
            // The read marks kept on this device outlast the server's; they are applied before the
            // messages are watched, so only what is read from now on is sent.
            MessageMarks marks = MessageMarks.Load();
            foreach (MessageEntry message in inbox)
                if (marks.items.Any(mark => mark.Id == message.id.ToString() && mark.IsRead))
                    message.IsRead = true;
            marks.Dispose();
            foreach (MessageEntry message in inbox)
                message.PropertyChanged += OnMessageChanged;
            _NotifyPropertyChanged(_MemberProperty_Inboxunreadcount);
        }
    }

    public int InboxUnreadCount
    {
        get { return inbox.Count(message => !message.IsRead && !message.IsSent); }
    }

    /// <summary>
    /// Sends a message to that player; the reply's message joins the mail as sent.
    /// </summary>
    public void Send(LordInfo to, string title, string text)
    {
        new MessageCommand().Send(new MessageRequest { Type = MessageRequest.SendType, Id = to.UserID, Title = title, Text = text }).SetCallback((reply, connection) =>
        {
            if (!BaseResponse.SUCCESS(reply))
                MessageBox2.ShowBriefly(reply);
            else
                Inbox = inbox.Concat(new[] { reply.Message }).ToArray();
        });
    }

    private void OnMessageChanged(object sender, PropertyChangedEventArgs e)
    {
        MessageEntry message = (MessageEntry)sender;
        if (e.PropertyName == "IsRead" && message.IsRead)
        {
            new MessageCommand().Send(new MessageRequest { Type = MessageRequest.ReadType, Id = message.id });
            MessageMarks marks = MessageMarks.Load();
            if (!marks.items.Any(mark => mark.Id == message.id.ToString()))
            {
                marks.items.Add(new MapLocationLink { Id = message.id.ToString(), IsRead = true });
                marks.Save();
            }
            marks.Dispose();
            _NotifyPropertyChanged(_MemberProperty_Inboxunreadcount);
        }
        else if (e.PropertyName == "IsStarred")
        {
            new MessageCommand().Send(new MessageRequest { Type = MessageRequest.StarType, Id = message.id, Starred = message.IsStarred });
        }
    }
}

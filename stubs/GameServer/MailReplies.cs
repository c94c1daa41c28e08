// Stand-in for the game's server: the players' mail (send, read and star marks, translation).
using System;
using System.Linq;
using Mineria.Network;

namespace GameServer
{
    public sealed partial class Server
    {
        private ServiceHub.Model.LordInfo LordInfo(string playerId)
        {
            Lord lord = world.Lords.Find(each => each.PlayerId == playerId);
            Cell city = world.CityOf(playerId);
            return lord == null ? null : new ServiceHub.Model.LordInfo { UserID = lord.Lid, Name = lord.Name, Faction = lord.Faction, GuildInfo = Info(GuildOf(playerId)), Continent = Listed(), X = city == null ? 0 : city.X, Y = city == null ? 0 : city.Y };
        }

        /// <summary>
        /// A mail as the account's player sees it: a sent one names its addressee as sender.
        /// </summary>
        private MessageEntry Entry(Mail mail)
        {
            bool sent = mail.From == world.Account.PlayerId;
            return new MessageEntry { id = mail.Id, sender = LordInfo(sent ? mail.To : mail.From), title = mail.Title, text = mail.Text, postTime = mail.Sent, IsSent = sent, IsRead = mail.Read || sent, IsStarred = mail.Starred };
        }

        private int[] Message(MessageRequest request, MailResponse reply)
        {
            if (request.Type == MessageRequest.SendType)
            {
                Lord to = world.Lords.Find(lord => lord.Lid == request.Id);
                if (to == null)
                {
                    return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
                }
                Mail mail = new Mail { Id = world.Mail.Max(each => (long?)each.Id).GetValueOrDefault() + 1, From = world.Account.PlayerId, To = to.PlayerId, Title = request.Title, Text = request.Text, Sent = DateTime.UtcNow };
                world.Mail.Add(mail);
                reply.Message = Entry(mail);
                return None;
            }
            Mail marked = world.Mail.Find(mail => mail.Id == request.Id);
            if (marked == null)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            if (request.Type == MessageRequest.ReadType)
            {
                marked.Read = true;
            }
            else
            {
                marked.Starred = request.Starred;
            }
            return None;
        }

        /// <summary>
        /// The stand-in has no translator: it sends the message back marked with the language asked for.
        /// </summary>
        private int[] Translate(TranslationRequest request, MailResponse reply)
        {
            Mail mail = world.Mail.Find(each => each.Id == request.message.id);
            if (mail == null)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            reply.Message = new MessageEntry { id = mail.Id, title = string.Format("[{0}] {1}", request.message.language, mail.Title), text = string.Format("[{0}] {1}", request.message.language, mail.Text) };
            return None;
        }
    }
}

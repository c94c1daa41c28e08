using System.Collections.Generic;
using UnityEngine;

public sealed partial class MessageDialog
{
    private sealed partial class MessageContext
    {
        internal void OnHeadClick(GameObject go)
        {
            LordInfoViewer.ShowProfile(Message.sender);
        }

        // The whole text in the side panel.
        internal void OnTextClick(GameObject go)
        {
            MessageDialog2.Show(Message.title, Message.text);
        }

        internal void OnButtonClick(GameObject go)
        {
            Owner.CloseDialog();
        }

        internal void OnFavouriteClick(GameObject go)
        {
            Message.IsStarred = !Message.IsStarred;
        }

        internal void OnFavouriteButtonClick(GameObject go)
        {
            if (!Message.sender.IsSystemAccount)
                Message.IsStarred = !Message.IsStarred;
        }

        // Writes a reply to the sender: its title and text are edited, and sent when the editor closes.
        internal void OnFirstButtonClick(GameObject go)
        {
            if (Message.sender.IsSystemAccount)
                return;
            Dictionary<string, string> reply = new Dictionary<string, string> { { "Title", Message.title }, { "Text", "" } };
            KeyValueDialog.Show(reply).OnDialogClosed += dialog =>
            {
                if (reply["Text"].Length > 0)
                    PlayerState.Current.Mail.Send(Message.sender, reply["Title"], reply["Text"]);
            };
        }

        // The places the text names, one a line.
        internal void OnLinksClick(GameObject go)
        {
            List<string> lines = MapLocationLink.ParseAllLinks(Message.text).ConvertAll(link => string.Format("{0}:{1}:{2}", link.ContinentCode, link.X, link.Y));
            MessageDialog2.Show(Message.title, string.Join("\n", lines));
        }

        // Adds the sender to the player's favourites, or takes them off.
        internal void OnStarClick(GameObject go)
        {
            if (Message.sender.IsSystemAccount)
                return;
            string id = Message.sender.UserID.ToString();
            if (PlayerState.Current.IsFavourite(id))
                PlayerState.Current.RemoveFavourite(Message.sender.Name, id);
            else
                PlayerState.Current.AddFavourite(Message.sender.Name, id);
            Owner._UpdateStarButton();
        }

        internal void OnLastButtonClick(GameObject go)
        {
            Owner.CloseDialog();
        }
    }

    private sealed partial class TranslationContext
    {
        // The reply's message holds the title and text translated; the waiting dialog goes.
        internal void OnTranslated(MailResponse reply, PropertyChange connection)
        {
            TranslationDialog.CloseDialog();
            if (BaseResponse.SUCCESS(reply))
            {
                Owner._message.TitlePreview = reply.Message.title;
                Owner._message.translation = reply.Message.text;
            }
        }
    }
}

using UnityEngine;

public sealed partial class MarkListDialog
{
    sealed partial class MarkListDialogContext
    {
        /// <summary>Slides the list in from the right edge.</summary>
        internal void OnNearButton(GameObject button)
        {
            // The tween lasts 0.2 s, moves y to 0 and keeps z. With both centred, x puts the
            // background's right edge on the dialog's: 1280 and 400 give 440.
            TweenPosition.Begin(owner.DialogObject, 0.2f, new Vector3(dialogSize.x / 2 - background.width / 2, 0, owner.DialogObject.transform.localPosition.z));
        }

        internal void OnNearButton()
        {
            // For callers that have no button object.
            OnNearButton(null);
        }

        internal void OnFarButton(GameObject button)
        {
            owner.CloseDialog();
        }
    }

    sealed partial class MarkRowContext
    {
        internal void OnItemClick(GameObject row)
        {
            owner.SelectMark(markItem, row);
        }
    }
}

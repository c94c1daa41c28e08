using UnityEngine;

public sealed partial class MarchQueueDialog
{
    private sealed partial class DialogState
    {
        /// <summary>Slides the queue in from the left edge, or closes it once shown.</summary>
        internal void Execute(GameObject button)
        {
            float shownX = panelSize.x / -2f + frameSprite.width / 2;
            if (owner.DialogObject.transform.localPosition.x < shownX)
                TweenPosition.Begin(owner.DialogObject, 0.2f, new Vector3(shownX, 0f, owner.DialogObject.transform.localPosition.z));
            else
                owner.CloseDialog();
        }

        internal void Execute()
        {
            Execute(null);
        }
    }
}

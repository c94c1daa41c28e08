using Mineria.Utils;
using UnityEngine;

/// <summary>
/// Brings cards in one after another: once the dialog has laid them out, each moves from an offset to
/// where it stands, the nth taking a little longer than the one before.
/// </summary>
public static class CardAnimator
{
    private const float Seconds = 0.2f;
    private const float Stagger = 0.05f;

    public static void AnimateIn(GameObject card, GameObject target, Vector3 offset, int index)
    {
        UpdateManager.BeginInvoke(() =>
        {
            Vector3 end = target.transform.localPosition;
            card.transform.localPosition = end + offset;
            TweenPosition.Begin(card, Seconds + index * Stagger, end);
        });
    }
}

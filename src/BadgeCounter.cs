/*
 * Keeps an integer count for a badge view, writes it into the view's child label named "count",
 * and shows the view only while the count is above zero.
 */
using Mineria.Data;
using UnityEngine;

public sealed class BadgeCounter : DisposableObject
{
    #region variables

    private GameObject view;
    private int count = 0;

    #endregion

    #region constructors

    public BadgeCounter(GameObject view)
        : base()
    {
        this.view = view;
    }

    #endregion

    #region properties and methods

    public int GetCount()
    {
        return this.count;
    }

    public void SetCount(int a)
    {
        this.count = a;
        this.view.GetChild<UILabel>("count").text = a.ToString("0");

        // A count of zero or less hides the badge, and then the depth refresh below is skipped;
        // e.g. 3 shows "3", while 0 or -2 hides it.
        this.view.SetActive(a > 0);

        if (this.view.activeSelf)
        {
            DepthSorter.UpdateDepths(this.view);
        }
    }


    #endregion

    #region DisposableObject

    protected override void _DisposeInternal()
    {
        this.view = null;
    }
    #endregion
}

/*
 * Wraps a UI object with two child labels, GName and DailyRank, and exposes their text and color.
 * It also holds a BonusCalculator reference for callers.
 */
using Mineria.GUI;
using System.Diagnostics;
using UnityEngine;

public sealed class LabeledControl : UIControl
{
    /// <summary>
    /// Hidden from debugger views, and set or read only through SetTarget and GetTarget.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private BonusCalculator target;

    /// <summary>
    /// Uses the name GuildIcon, while the second constructor accepts any name.
    /// </summary>
    public LabeledControl(GameObject a) : base("GuildIcon", a)
    {
    }

    public LabeledControl(string a, GameObject b) : base(a, b)
    {
    }

    public BonusCalculator GetTarget()
    {
        return this.target;
    }

    public void SetTarget(BonusCalculator a)
    {
        this.target = a;
        return;
    }

    public UIWidget GetRootWidget()
    {
        return base.UIObject.GetComponent<UIWidget>();
    }

    public string GetLabelText()
    {
        // The child label is looked up by name on every call rather than cached.
        return base.UIObject.GetChild<UILabel>("GName").text;
    }

    public void SetLabelText(string a)
    {
        base.UIObject.GetChild<UILabel>("GName").text = a;
    }

    public string GetSubtitleText()
    {
        return base.UIObject.GetChild<UILabel>("DailyRank").text;
    }

    public void SetSubtitleText(string a)
    {
        base.UIObject.GetChild<UILabel>("DailyRank").text = a;
    }

    public Color GetLabelColor()
    {
        return base.UIObject.GetChild<UILabel>("GName").color;
    }

    public void SetLabelColor(Color a)
    {
        base.UIObject.GetChild<UILabel>("GName").color = a;
    }

    public Color GetSubtitleColor()
    {
        return base.UIObject.GetChild<UILabel>("DailyRank").color;
    }

    public void SetSubtitleColor(Color a)
    {
        base.UIObject.GetChild<UILabel>("DailyRank").color = a;
    }
}

/*
 * Builds the tooltip text for one talent node and shows it in a light-dismiss dialog. Open creates
 * the dialog through UIDialog.CreateDialog with the rectangle, node and layer, and
 * _InitializeDialog then assembles the text in a StringBuilder. The text holds the current bonus,
 * the next level's bonus, a lock notice listing required levels and a description, with
 * AppendSeparator putting line breaks between them.
 */
using System.Text;
using Mineria.GUI;
using UnityEngine;

public sealed class BonusDialog : ItemDialogBase
{
    public BonusDialog() { }

    /// <summary>
    /// Adds a line break only when text already exists, so the tooltip never starts with an empty
    /// line.
    /// </summary>
    private void AppendSeparator(StringBuilder sb)
    {
        if (sb.Length > 0)
            sb.AppendLine();
    }

    protected void _InitializeDialog(Rect absRect, TalentNode grade, int layer)
    {
        _backgroundMode = UIDialog.BackgroundMode.LightDismiss;
        _fullScreenEffect = UIDialog.FullScreenEffect.Disabled;
        _animation = UIDialog.AnimationType.Expand;
        _lightDismissLayer = layer;
        var sb = new StringBuilder();
        // The current bonus appears only once the node has at least one level, and never for a
        // lock-switch bonus.
        if (grade.Level > 0 && !grade.Info.BonusInfo.IsLockSwitchBonus)
            sb.Append(Localization.Format(MessageFactory.LookupString(1648924892), grade.Info.BonusValue));
        var ng = grade.NextLevelInfo;
        if (ng != null)
        {
            if (!grade.Info.BonusInfo.IsLockSwitchBonus)
            {
                AppendSeparator(sb);
                sb.Append(Localization.Format(MessageFactory.LookupString(1648924915), ng.BonusValue));
            }
            if (grade.IsNextLevelLocked)
            {
                AppendSeparator(sb);
                sb.Append(MessageFactory.LookupString(1648924902));
                sb.Append(Localization.Get(MessageFactory.LookupString(1648948786)));
                sb.Append(MessageFactory.LookupString(1648924823));
                // One formatted entry per element of ng.lag, using the label and talent level name
                // looked up by its two columns, each followed by a space.
                for (var i = 0; i < ng.lag.Length; i++)
                {
                    sb.Append(Localization.Format(MessageFactory.LookupString(1648924808), Maintenance.Current.GetLevelLabel(ng.lag[i].PrimaryColumn,
                        ng.lag[i].SecondaryColumn), Maintenance.Current.GetTalentLevel(ng.lag[i].PrimaryColumn,
                        ng.lag[i].SecondaryColumn).Name));
                    sb.Append(' ');
                }
                sb.Append(MessageFactory.LookupString(1648937332));
            }
            AppendSeparator(sb);
            sb.AppendFormat(MessageFactory.LookupString(1648936983), ng.Description);
        }
        else
        {
            // With no next level, the current level's description takes the place of the next
            // one's.
            AppendSeparator(sb);
            sb.AppendFormat(MessageFactory.LookupString(1648936983), grade.Info.Description);
        }
        ShowTooltip(absRect, grade.Info.Name, sb.ToString());
    }

    public static BonusDialog Open(Rect absRect, TalentNode grade, int layer)
    {
        return UIDialog.CreateDialog<BonusDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648924837), absRect, grade, layer);
    }
}

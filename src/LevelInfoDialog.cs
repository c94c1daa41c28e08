/// <summary>
/// Builds a tooltip for a building level and shows it at the clicked rect under the building's
/// name. When a next level exists, the text gives its time and, at the end, its level and
/// description. In between it gives the current level out of the maximum, with a description only
/// above level 0.
/// </summary>
public sealed class LevelInfoDialog : ItemDialogBase
{ 
    protected void _InitializeDialog(UnityEngine.Rect clicked_rect, BuildingState skill_ctx) {
        this._backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
        this._fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
        this._animation = Mineria.GUI.UIDialog.AnimationType.Expand;

        System.Text.StringBuilder text_buf = new System.Text.StringBuilder();
        Technology lvl_info = skill_ctx.NextLevelInfo;
        if (lvl_info != null) {
            // The next level's cost time is multiplied by 1 plus ReadFraction(22, Bonus) and
            // rounded up. A cost time of 100 with a fraction of 0.105 gives 110.5, shown as 111.
            text_buf.AppendFormat(Localization.Get(MessageFactory.LookupString(1648968786)), TimeFormatter.Format((float) System.Math.Ceiling((double) (lvl_info.Requirements.costTime * (1f + BonusCalculator.ReadFraction(22, PlayerState.Current.Bonus))))));
            text_buf.AppendLine();
        }
        text_buf.AppendFormat(Localization.Get(MessageFactory.LookupString(1648968782)), skill_ctx.Level, skill_ctx.MaxLevel);
        // The current description is left out at level 0.
        if (skill_ctx.Level > 0)
            text_buf.AppendFormat(MessageFactory.LookupString(1648968810), skill_ctx.Info.Description);
        if (lvl_info != null) {
            text_buf.AppendLine();
            text_buf.AppendFormat(Localization.Get(MessageFactory.LookupString(1648968707)), skill_ctx.Level + 1, skill_ctx.MaxLevel);
            text_buf.AppendFormat(MessageFactory.LookupString(1648968810), lvl_info.Description);
        }

        // The tooltip is titled with the building info's name.
        this.ShowTooltip(clicked_rect, skill_ctx.Info.Name, text_buf.ToString());
    }

    public static LevelInfoDialog Create(UnityEngine.Rect clicked_rect, BuildingState skill_ctx) { return Mineria.GUI.UIDialog.CreateDialog<LevelInfoDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648924837), clicked_rect, skill_ctx); }
}

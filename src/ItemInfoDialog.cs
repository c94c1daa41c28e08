/// <summary>
/// Shows a tooltip-style item dialog. It joins the display texts of the item's effects, passes them
/// with the item's info name to ShowTooltip, then colours a nested name label by the item's rarity.
/// OpenForItem creates it under the shared dialog root. It uses light dismiss on the caller's layer
/// and an expand animation.
/// </summary>
public sealed class ItemInfoDialog : ItemDialogBase
{
    public ItemInfoDialog()
    {
    }
    protected void _InitializeDialog(UnityEngine.Rect area, ServiceHub.Model.Item item, int lightDismissLayer)
    {
        _backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
        _fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
        _lightDismissLayer = lightDismissLayer;
        _animation = Mineria.GUI.UIDialog.AnimationType.Expand;
        UILabel nameLabel;
        string content;
        ItemData2 info = item.Info;
        content = string.Empty;
        // Effects whose text is null or empty are skipped. The separator goes only before the
        // second and later non-empty texts, so the texts "a", "", "b" give "a", separator, "b"
        // with no doubled separator.
        for (int i = 0; i < info.Effects.Length; i++)
        {
            string effectText = info.Effects[i].GetDisplayText(info);
            if (!string.IsNullOrEmpty(effectText))
            {
                if (!string.IsNullOrEmpty(content))
                {
                    content += MessageFactory.LookupString(1648896326);
                }
                // Effect ids 13 and 14 have their text placed into an extra format string; all
                // other ids are used as returned.
                switch (info.Effects[i].Id)
                {
                    case 13:
                    case 14:
                        effectText = string.Format(MessageFactory.LookupString(1648936983), effectText);
                        break;
                }
                content += effectText;
            }
        }
        ShowTooltip(area, info.NameForInfoDialog, content);
        nameLabel = MineriaExtensions.GetChild<UILabel>(DialogObject, new object[]{
            MessageFactory.LookupString(1648945580),
            MessageFactory.LookupString(1648921967),
            MessageFactory.LookupString(1648935345)
        });
        // Rarities 0 to 5 each get a colour. Rarity 1 and any value outside 0 to 5 both fall back
        // to white.
        switch (item.Rarity)
        {
            case 0:
                nameLabel.color = DialogHelper.GetLightGrayColor();
                break;
            case 1:
                nameLabel.color = UnityEngine.Color.white;
                break;
            case 2:
                nameLabel.color = DialogHelper.GetGreenColor();
                break;
            case 3:
                nameLabel.color = DialogHelper.GetBlueColor();
                break;
            case 4:
                nameLabel.color = DialogHelper.GetPurpleColor();
                break;
            case 5:
                nameLabel.color = DialogHelper.GetAmberColor();
                break;
            default:
                nameLabel.color = UnityEngine.Color.white;
                break;
        }
    }
    public static ItemInfoDialog OpenForItem(UnityEngine.Rect area, ServiceHub.Model.Item item, int lightDismissLayer)
    {
        return Mineria.GUI.UIDialog.CreateDialog<ItemInfoDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648924837), area, item, lightDismissLayer);
    }
}

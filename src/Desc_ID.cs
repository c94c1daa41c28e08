/// <summary>
/// Localization keys of descriptions, each named as its key.
/// </summary>
public static class Desc_ID
{
    public const string Dialog_Friend = "Dialog_Friend";
    public const string Text_Icon = "Text_Icon";
    public const string Text_Rank = "Text_Rank";
    public const string UserInfoOrder_Lord = "UserInfoOrder_Lord";
    public const string UserInfoOrder_VipLevel = "UserInfoOrder_VipLevel";
    public const string Dialog_販售出售物品提示視窗 = "Dialog_販售出售物品提示視窗";
    public const string Text_Equip = "Text_Equip";
    public const string Quest_Treasuere = "Quest_Treasuere";
}

using Mineria.GUI;

/// <summary>
/// Opens the view of one kind of the player's city's things in a host, by tab: 0 officers, 1 buildings,
/// 2 heroes. The player's one hero is the city's officer, so 0 and 2 show it; buildings open the city
/// hall's info.
/// </summary>
public static class CityTabs
{
    public static void Open(IHostingDialog host, int tab)
    {
        SlotInfo city = PlayerState.Current.MainCity;
        if (tab == 1)
            BuildingDialog.CreateInfoDialog(city, city.CityHall, host.Dialog.LightDismissLayer);
        else
            HeroInfoDialog.Show(host, PlayerState.Current.MainHero);
    }
}

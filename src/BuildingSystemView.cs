using System;
using System.Collections.Generic;
using Mineria.Data;
using Mineria.Utils;
using UnityEngine;

/// <summary>
/// The player's main city in the main scene: a BuildingView for each building, on a place a tap
/// opens the building's action menu on. It follows the city the player state holds and runs its
/// buildings' timers every second; it also takes the player to buy items an action lacks.
/// </summary>
public sealed class BuildingSystemView : DisposableObject, IUpdatable
{
    public static BuildingSystemView instance;

    readonly GameObject root;
    readonly List<BuildingView> views = new List<BuildingView>();
    SlotInfo city;

    public BuildingSystemView(GameObject parent)
    {
        instance = this;
        root = new GameObject("City");
        root.transform.SetParent(parent.transform, false);
        UpdateManager.RegisterCallback(this, UpdateManager.UpdateGroup.SECONDS);
        OnUpdate();
    }

    public void OnUpdate()
    {
        if (city != PlayerState.Current.MainCity)
            Show(PlayerState.Current.MainCity);
        DateTime now = ServerClock.GetNow();
        foreach (Building building in city.Buildings.ToArray())
            building.UpdateState(now);
    }

    /// <summary>Offers the items for their gem price; bought runs once they are paid.</summary>
    public void onEnterShopBuy(int itemType, int count, Action bought)
    {
        GoldPurchaseDialog.Show(Math.Max(1, count) * ItemDefinition.FindById(itemType).price).OnConfirm(bought);
    }

    void Show(SlotInfo shown)
    {
        if (city != null)
            city.Buildings.CollectionChanged -= OnBuildingsChanged;
        city = shown;
        city.Buildings.CollectionChanged += OnBuildingsChanged;
        OnBuildingsChanged(null, null);
    }

    void OnBuildingsChanged(object sender, CollectionChangedEventArgs e)
    {
        foreach (BuildingView view in views)
            view.Dispose();
        views.Clear();
        foreach (Transform place in root.transform)
            UnityEngine.Object.Destroy(place.gameObject);
        foreach (Building building in city.Buildings)
        {
            GameObject place = new GameObject("Building" + building.BuildingId, typeof(UIWidget));
            place.transform.SetParent(root.transform, false);
            place.transform.localPosition = new Vector3(building.X, 0f, building.Y) * CoordinateHelper.iac;
            Building tapped = building;
            UIEventListener.Get(place).onClick = sender => DialogContext.cng(city, tapped, true);
            views.Add(new BuildingView(building, city, place.transform, views));
        }
    }

    protected override void _DisposeInternal()
    {
        UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.SECONDS);
        if (city != null)
            city.Buildings.CollectionChanged -= OnBuildingsChanged;
        foreach (BuildingView view in views)
            view.Dispose();
        UnityEngine.Object.Destroy(root);
        if (instance == this)
            instance = null;
    }
}

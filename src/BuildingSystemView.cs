using System;
using System.Collections.Generic;
using Mineria.Data;
using Mineria.Utils;
using UnityEngine;

/// <summary>
/// The player's main city in the main scene: a BuildingView for each building, on a place a tap
/// opens the building's action menu on (the research building opens its research), labelled with the
/// building's name and level. It follows the city the player state holds, runs its buildings' timers
/// every second, shows its resources (a tap lists them in full), runs its walkers and takes the
/// player to buy items an action lacks.
/// </summary>
public sealed class BuildingSystemView : DisposableObject, IUpdatable
{
    public static BuildingSystemView instance;

    readonly GameObject root;
    readonly List<BuildingView> views = new List<BuildingView>();
    readonly GameObject counters;
    readonly GameObject walkerRoot;
    readonly ResourceCounterPanel resources;
    ArmyDispatcher walkers;
    SlotInfo city;

    public BuildingSystemView(GameObject parent)
    {
        instance = this;
        root = new GameObject("City");
        root.transform.SetParent(parent.transform, false);
        counters = PrefabUtils.AddPrefabChild("City/Resources", root);
        resources = new ResourceCounterPanel(counters);
        resources.IsVisible = false;
        UIEventListener.Get(counters).onClick = sender =>
        {
            ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue();
            new CityResourcePanel(host.DialogObject, host);
        };
        walkerRoot = new GameObject("Walkers");
        walkerRoot.transform.SetParent(root.transform, false);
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
        ShowWalkers();
    }

    /// <summary>One labelled object a walker, where it is now on its way.</summary>
    void ShowWalkers()
    {
        foreach (Transform walker in walkerRoot.transform)
            UnityEngine.Object.Destroy(walker.gameObject);
        foreach (MobileUnit unit in walkers.Citizen)
        {
            Vector2 position = (Vector2)unit.Position;
            GameObject walker = new GameObject("Walker", typeof(UILabel));
            walker.transform.SetParent(walkerRoot.transform, false);
            walker.transform.localPosition = new Vector3(position.x, 0f, position.y) * CoordinateHelper.CellWorldSize;
            walker.GetComponent<UILabel>().text = position.x.ToString("0.0") + "," + position.y.ToString("0.0");
        }
    }

    /// <summary>Offers the items for their gem price; bought runs once they are paid.</summary>
    public void onEnterShopBuy(int itemType, int count, Action bought)
    {
        GoldPurchaseDialog.Show(Math.Max(1, count) * ItemDefinition.FindById(itemType).price).OnConfirm(bought);
    }

    void Show(SlotInfo shown)
    {
        Unhook();
        city = shown;
        city.Buildings.CollectionChanged += OnBuildingsChanged;
        city.PropertyChanged += OnCityChanged;
        OnCityChanged(null, null);
        OnBuildingsChanged(null, null);
        walkers = new ArmyDispatcher(city);
        UpdateManager.RegisterCallback(walkers, UpdateManager.UpdateGroup.Update);
    }

    /// <summary>Stops following the city shown, and its walkers.</summary>
    void Unhook()
    {
        if (city != null)
        {
            city.Buildings.CollectionChanged -= OnBuildingsChanged;
            city.PropertyChanged -= OnCityChanged;
            UpdateManager.UnregisterCallback(walkers, UpdateManager.UpdateGroup.Update);
            walkers.Dispose();
        }
    }

    void OnCityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        resources.PrimaryValue = city.Crystal;
        resources.SecondaryValue = city.Mithril;
        resources.TertiaryValue = city.Gold;
    }

    /// <summary>
    /// The views follow a building's level and state by being made again: the names BuildingView
    /// listens for are hidden strings, which the building's own change names never equal.
    /// </summary>
    void OnBuildingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (new PropertyNameCollection(e).Contains("Level", "State"))
            UpdateManager.BeginInvoke(() => OnBuildingsChanged(null, null));
    }

    void ReleaseViews()
    {
        foreach (BuildingView view in views)
        {
            view.GetModel().PropertyChanged -= OnBuildingChanged;
            view.Dispose();
        }
        views.Clear();
    }

    void OnBuildingsChanged(object sender, CollectionChangedEventArgs e)
    {
        if (IsDisposed)
            return;
        ReleaseViews();
        foreach (Transform place in root.transform)
            if (place.gameObject != counters && place.gameObject != walkerRoot)
                UnityEngine.Object.Destroy(place.gameObject);
        foreach (Building building in city.Buildings)
        {
            GameObject place = new GameObject("Building" + building.BuildingId, typeof(UIWidget));
            place.transform.SetParent(root.transform, false);
            place.transform.localPosition = new Vector3(building.X, 0f, building.Y) * CoordinateHelper.CellWorldSize;
            Building tapped = building;
            UIEventListener.Get(place).onClick = sender =>
            {
                DialogContext menu = DialogContext.Open(city, tapped, true);
                // The lab opens its research with the menu, and a finished training building its training dialog, as
                // the dialog reopens itself.
                if (tapped.BuildingTypeId == 10)
                    menu.Attach(ResearchBadgesDialog.ShowFor(tapped));
                else if (tapped.State == Structure.StructureState.Complete && (tapped.BuildingTypeId == 7 || tapped.BuildingTypeId == 8 || tapped.BuildingTypeId == 17))
                    menu.Attach(TroopTrainingDialog.Show(city, tapped));
            };
            GameObject label = new GameObject("Label", typeof(UILabel));
            label.transform.SetParent(place.transform, false);
            label.GetComponent<UILabel>().text = building.Info.Name + " " + building.Level;
            building.PropertyChanged += OnBuildingChanged;
            views.Add(new BuildingView(building, city, place.transform, views));
        }
    }

    protected override void _DisposeInternal()
    {
        UpdateManager.UnregisterCallback(this, UpdateManager.UpdateGroup.SECONDS);
        Unhook();
        ReleaseViews();
        resources.Dispose();
        UnityEngine.Object.Destroy(root);
        if (instance == this)
            instance = null;
    }
}

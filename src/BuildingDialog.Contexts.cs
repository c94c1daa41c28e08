using UnityEngine;

public sealed partial class BuildingDialog
{
    private sealed partial class AlmightyRowContext
    {
        /// <summary>Raises the building's almighty level; the row shows the new figures.</summary>
        internal void OnButtonClicked(GameObject button)
        {
            Owner.bld_data.TryUpgradeAlmighty((items, shown) => Owner.refreshAlmighty());
        }
    }

    private sealed partial class CostRowContext
    {
        /// <summary>Repairs over time: the one building, or every damaged defence (RepairAll).</summary>
        internal void OnTimeClicked(GameObject button)
        {
            foreach (Building building in Owner.Targets())
                building.TryRepairDefense(PlayerState.Current, ServerClock.GetNow(), true);
            Owner.CloseDialog();
        }

        /// <summary>Repairs at once for the gems the button shows.</summary>
        internal void OnGemsClicked(GameObject button)
        {
            if (PlayerState.Current.Gem < RoundedCost)
            {
                GoldPurchaseDialog.Show(RoundedCost - PlayerState.Current.Gem);
                return;
            }
            foreach (Building building in Owner.Targets())
                building.HealWithGems(PlayerState.Current, ServerClock.GetNow());
            Owner.CloseDialog();
        }
    }

    private sealed partial class UpgradeCostContext
    {
        internal void OnUpgradeClicked(GameObject button) { Owner.requestUpgrade(); }

        internal void OnInstantUpgradeClicked(GameObject button) { Owner.instantUpgradeReq_Clicked(UpgradeCost); }
    }

    private sealed partial class BuildingTypeContext
    {
        internal void OnNoticeClosed(int button)
        {
            if (button == 0)
                Owner.instantUpgrade(BuildingType);
        }
    }

    private sealed partial class UpgradeConfirmContext
    {
        /// <summary>The item the upgrade needs is lacking: yes takes the player to buy it.</summary>
        internal void OnButtonClicked(int button)
        {
            if (button == 0)
                BuildingSystemView.instance.onEnterShopBuy(258, 1, null);
        }
    }

    private sealed partial class ExecuteConfirmContext
    {
        internal void OnButtonClicked(int button)
        {
            if (button == 0)
                BuildingSystemView.instance.onEnterShopBuy(258, 1, null);
        }
    }

    /// <summary>The buildings the repair rows act on: the dialog's one, or every damaged defence.</summary>
    System.Collections.Generic.IEnumerable<Building> Targets()
    {
        if (bld_data != null)
            return new[] { bld_data };
        return System.Linq.Enumerable.Where(al_data.Buildings, building => building.Info.IsDefense && building.Health < building.Info.Model.Health);
    }
}

/*
 * A map-action dialog entry that lets the player apply an item of type 28 to an unowned city
 * target. The constructor can swap the prefab and label text from config. _IsAvailable decides
 * whether the entry applies. ApplyItem either shows a brief error or opens an item picker whose
 * picks go to ItemSelectionContext.OnItemSelected.
 */
using System;
using ServiceHub.GUI.Dialog;
using ServiceHub.Model;
using ServiceHub.Model.Journey;
using Mineria.GUI;
using UnityEngine;
using Mineria;

public sealed partial class ItemApplyDialog : MapActionDialogItem
{
    #region Construction
    public ItemApplyDialog(GameObject parent, MapActionDialog aRootDialog)
        : base(MessageFactory.LookupString(1648888017), parent, aRootDialog)
    {
        // A configured primary branch name replaces the loader's prefab and hides one child
        // object; a null or empty setting keeps the defaults.
        if (!String.IsNullOrEmpty(ConfigData.Current.PrimaryBranchName))
        {
            UIObject.GetComponent<Mineria.GUI.UIPrefabLoader>().Prefab = ConfigData.Current.PrimaryBranchName;

            GameObject goTemp = UIObject.GetChild(MessageFactory.LookupString(1648887588));
            goTemp.SetActive(false);
        }

        if (!String.IsNullOrEmpty(ConfigData.Current.SecondaryBranchName))
        {
            UILocalize label = UIObject.GetChild<UILocalize>(MessageFactory.LookupString(1648886201));
            label.key = ConfigData.Current.SecondaryBranchName;
        }
    }
    #endregion Construction
    #region AbstractMapActionDialog
    protected override Boolean _IsAvailable()
    {
        // GetTarget is re-read for each condition, and the null check comes first so that
        // short-circuiting protects the later member accesses. The continent must not be a system
        // one, must be open to the player, and the target's X/Y must fail LandNearWell.
        return GetTarget() != null && GetTarget().Type == MapEntity.MapEntityType.City && !GetTarget().HasOwner && !GetTarget().Continent.IsSystem && PlayerState.Current.WhetherOpen(GetTarget().Continent) && !GetTarget().Continent.LandNearWell(GetTarget().X, GetTarget().Y) && PlayerState.Current.GetFunctionOpenTotalValue(28) > 0;
    }
    protected override void ApplyItem()
    {
        // ApplyItem repeats the checks in its own order, under attack first, then city and
        // unowned, then the count, and reports the first failure briefly instead of opening the
        // picker.
        if (GetTarget().IsUnderAttack)
        {
            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_ATTACK_TARGET_UNDER_ATTACK);
        }
        else
        {
            if (GetTarget().Type == MapEntity.MapEntityType.City && !GetTarget().HasOwner)
            {
                int nCount = PlayerState.Current.GetFunctionOpenTotalValue(28);
                if (nCount > 0)
                {
                    // The context carries the owning dialog and the popup so the picked-item
                    // handler can reach both.
                    ItemSelectionContext context = new ItemSelectionContext();
                    context.owner = this;
                    var foodBagData = PlayerState.Current.GetItemsByType(28);
                    // One offer is built per owned item of type 28, in list order; owning none
                    // gives an empty array.
                    ItemOffer[] itemsArr = new ItemOffer[foodBagData.Count];
                    for (int i = 0; i < itemsArr.Length; i++)
                    {
                        itemsArr[i] = new ItemOffer { Item = foodBagData[i] };
                    }
                    context.itemDialog = ItemPickerPopup.Show(ItemPickerPopup.Kind.ItemList, itemsArr, RootDialog.LightDismissLayer, default(Rect));
                    context.itemDialog.SetPickedHandler(new Callback<Item>(context.OnItemSelected));
                    // Registering the picker as the root dialog's secondary dialog ties it to that
                    // dialog.
                    RootDialog.SecondaryDialog = context.itemDialog;
                }
                else
                {
                    MessageBox2.ShowBriefly(ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT);
                }
            }
            else
            {
                MessageBox2.ShowBriefly(ServerErrorCode.ERROR_NO_PERMISSION);
            }
        }
    }
    #endregion

    private sealed partial class ItemSelectionContext
    {
        internal ItemPickerPopup itemDialog;
        internal ItemApplyDialog owner;

        /// <summary>
        /// Per-pick state linking an item and an Account to the context it came from.
        /// </summary>
        private sealed class ItemSelectionState
        {
            internal Account itemControl;
            internal Item item;
            internal ItemSelectionContext parentContext;
        }
    }
}

/*
 * Builds a popup that lays troop cards out in a five-column grid and can add a three-bar resource
 * panel for an army. The dialog is sized and positioned from the row count. ShowDialog creates the
 * dialog through UIDialog.CreateDialog, passing the layout arguments along. Every card goes into
 * _childs so _DestroyDialog can dispose them before the base teardown. In spy mode, the player's
 * SpyLevel decides card visibility and locking, and which resource labels are cleared.
 */
using System;
using System.Collections.Generic;
using Mineria;
using Mineria.GUI;
using UnityEngine;

public sealed class TroopSelectionDialog : UIDialog
{
    private UISprite _uiInfoAssignDialog;
    private List<HeroCard> _childs;

    #region Methods

    protected void _InitializeDialog(String sLayout, ServiceHub.Model.Troop[] arrUnits, IGridSource gridSource, Int32 nLightDismissLayer, Int32 nOffsetY, ServiceHub.Model.Army army, Boolean isSpy)
    {
        _animation = AnimationType.None;
        _backgroundMode = BackgroundMode.LightDismiss;
        _fullScreenEffect = FullScreenEffect.Disabled;
        _lightDismissLayer = nLightDismissLayer;

        _uiInfoAssignDialog = DialogObject.GetChild<UISprite>(MessageFactory.LookupString(1648887588));

        UILabel lblTitle = _uiInfoAssignDialog.GetChild<UILabel>(MessageFactory.LookupString(1648935345));
        // sLayout becomes the title; a null or empty value falls back to a localized default.
        lblTitle.text = String.IsNullOrEmpty(sLayout) ? Localization.Get(MessageFactory.LookupString(1648887682)) : sLayout;

        GameObject goGridArmyGrid = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648944728), _uiInfoAssignDialog.gameObject);  //放兵种的gameobject
        goGridArmyGrid.transform.localPosition = new Vector3(0, -100f);

        _childs = new List<HeroCard>();

        // The height is 170 plus 180 per grid row; for example, 7 troops give 2 rows and a height
        // of 530.
        _uiInfoAssignDialog.height = 170 + 180 * LayoutTroopSlots(goGridArmyGrid, _childs, arrUnits, gridSource); //在这里面 把兵种放到了 grid goGridArmyGrid

        // Spy level below 8 hides cards unlocked, level 8 shows them unlocked, and 9 or higher
        // shows them locked.
        if (isSpy)
        {
            int level = PlayerState.Current.SpyLevel;
            for (int i = 0; i < _childs.Count; i++)
            {
                if (level < 8)
                {
                    _childs[i].SetVisible(false);
                    _childs[i].SetLocked(false);
                }
                else if (level < 9)
                {
                    _childs[i].SetVisible(true);
                    _childs[i].SetLocked(false);
                }
                else
                {
                    _childs[i].SetVisible(true);
                    _childs[i].SetLocked(true);
                }
            }
        }

        if (army != null)
        {
            // The panel sits 30 above the grid's bottom edge; with height 350 it goes to y = -320
            // and the height grows to 480.
            GameObject goTroopTab = PrefabUtils.AddPrefabChild(MessageFactory.LookupString(1648944764), _uiInfoAssignDialog.gameObject);
            goTroopTab.transform.localPosition = new Vector3(0, 30 - _uiInfoAssignDialog.height);
            _uiInfoAssignDialog.height += 130;

            UISlider slider = goTroopTab.GetChild<UISlider>(MessageFactory.LookupString(1648915769));
            // Each bar fills with the carried amount divided by capacity, clamped to 0..1; crystal
            // and mithril share the resource load, while gold uses the gold load.
            slider.value = Mathf.Clamp01((float)army.Crystal / army.GetArmyResourceLoad(gridSource));
            slider.GetChild<UILabel>(MessageFactory.LookupString(1648890882)).text = army.Crystal.ToString(MessageFactory.LookupString(1648886847));
            slider.GetChild<UILabel>(MessageFactory.LookupString(1648915751)).text = TimeFormatter.Format(MessageFactory.LookupString(1648941789), new object[] { army.GetArmyResourceLoad(gridSource) });

            slider = goTroopTab.GetChild<UISlider>(MessageFactory.LookupString(1648915665));
            slider.value = Mathf.Clamp01((float)army.Mithril / army.GetArmyResourceLoad(gridSource));
            slider.GetChild<UILabel>(MessageFactory.LookupString(1648890882)).text = army.Mithril.ToString(MessageFactory.LookupString(1648886847));
            slider.GetChild<UILabel>(MessageFactory.LookupString(1648915751)).text = TimeFormatter.Format(MessageFactory.LookupString(1648941789), new object[] { army.GetArmyResourceLoad(gridSource) });

            slider = goTroopTab.GetChild<UISlider>(MessageFactory.LookupString(1648915679));
            slider.value = Mathf.Clamp01((float)army.Gold / army.GetArmyGoldLoad(gridSource));
            slider.GetChild<UILabel>(MessageFactory.LookupString(1648890882)).text = army.Gold.ToString(MessageFactory.LookupString(1648886847));
            slider.GetChild<UILabel>(MessageFactory.LookupString(1648915751)).text = TimeFormatter.Format(MessageFactory.LookupString(1648941789), new object[] { army.GetArmyGoldLoad(gridSource) });
            // In spy mode the three capacity labels are blanked, and at spy level 1 or lower the
            // gold amount is replaced by localized text.
            if (isSpy)
            {
                goTroopTab.GetChild<UILabel>(MessageFactory.LookupString(1648915769), MessageFactory.LookupString(1648915751)).text = String.Empty;
                goTroopTab.GetChild<UILabel>(MessageFactory.LookupString(1648915665), MessageFactory.LookupString(1648915751)).text = String.Empty;
                goTroopTab.GetChild<UILabel>(MessageFactory.LookupString(1648915679), MessageFactory.LookupString(1648915751)).text = String.Empty;
                if (PlayerState.Current.SpyLevel <= 1)
                {
                    goTroopTab.GetChild<UILabel>(MessageFactory.LookupString(1648915679), MessageFactory.LookupString(1648890882)).text = Localization.Get(MessageFactory.LookupString(1648942065));
                }
            }
        }
        // The dialog's y position is half the screen height below center, plus 220, the final
        // height and nOffsetY; a 1080-high screen with height 530 and offset 0 gives y = 210.
        DialogObject.transform.localPosition = new Vector3(0f, ScreenInfo.GetSize().y / -2f + 220f + _uiInfoAssignDialog.height + nOffsetY, DialogObject.transform.localPosition.z);

        // Depths are refreshed only after all cards and panels exist, so new widgets are included.
        DepthSorter.UpdateDepths(DialogObject);
    }

    protected override void _DestroyDialog()
    {
        // Cards are disposed and the list emptied before the base class destroys the dialog
        // object.
        for (int i = 0; i < _childs.Count; i++)
        {
            _childs[i].Dispose();
        }
        _childs.Clear();
        base._DestroyDialog();
    }

    /// <summary>
    /// 接收到兵种表以后，放到 grid
    /// </summary>
    /// <param name="goGridArmyGrid"></param>
    /// <param name="troopCards"></param>
    /// <param name="arrUnits"></param>
    /// <param name="gridSource"></param>
    /// <returns></returns>
    public static Int32 LayoutTroopSlots(GameObject goGridArmyGrid, List<HeroCard> troopCards, ServiceHub.Model.Troop[] arrUnits, IGridSource gridSource)
    {
        // Cards are 160 square at a 180 pitch, so columns sit at x -360 to 360 and row r at y =
        // -110 - 180r; index 7 lands at column 2, row 1, giving (0, -290).
        for (Int32 i = 0; i < arrUnits.Length; i++) //先显示兵的
        {
            HeroCard cell = new HeroCard(goGridArmyGrid, gridSource);
            cell.SetDisabled(false);
            cell.GetWidget().width = 160;
            cell.GetWidget().height = 160;
            cell.SetTroop(arrUnits[i]);

            cell.UIObject.transform.localPosition = new Vector3(-360 + 180 * (i % 5), -180 * (i / 5) - 110);
            troopCards.Add(cell);
        }
        // Empty cards pad the grid to a multiple of five, with at least one row; 7 troops give
        // ceil(1.4) = 2 rows, so 3 blanks, and zero troops give five blanks.
        for (Int32 i = arrUnits.Length; i < Math.Max(1, Math.Ceiling(arrUnits.Length / 5d)) * 5; i++)  //兵不满一行时，用空格占位补满5个
        {
            HeroCard cell = new HeroCard(goGridArmyGrid, gridSource);
            cell.SetDisabled(false);
            cell.GetWidget().width = 160;
            cell.GetWidget().height = 160;
            cell.UIObject.transform.localPosition = new Vector3(-360 + 180 * (i % 5), -180 * (i / 5) - 110);
            troopCards.Add(cell);
        }
        // The row count, never below 1, is what the caller multiplies by 180 for the dialog
        // height.
        return (Int32)Math.Max(1, Math.Ceiling(arrUnits.Length / 5d)); //向上取整数
    }

    public static TroopSelectionDialog ShowDialog(String sLayout, ServiceHub.Model.Troop[] arrUnits, IGridSource gridSource, Int32 nLightDismissLayer, Int32 nOffsetY, ServiceHub.Model.Army army, Boolean isSpy)
    {
        // The dialog is attached under the helper's root object, and every parameter is forwarded
        // unchanged.
        return UIDialog.CreateDialog<TroopSelectionDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648944649), sLayout, arrUnits, gridSource, nLightDismissLayer, nOffsetY, army, isSpy);
    }
    #endregion
}

/*
 * Action control whose availability check also restyles it for its building. Types 2 and 59 show
 * one icon, 1 and 58 another, and 0 and 61 swap the icon for a portrait. The action is offered
 * only for those six types, only in a completed building, and only when the city's ijo is
 * CityMode.Own. It is grayed while less than one unit has accumulated. Executing harvests the
 * building, then reruns the check to refresh the look.
 */
using UnityEngine;

public sealed class CityStatusWidget : ActionControlBase
{
    public CityStatusWidget(GameObject uiObject, DialogContext context) : base(MessageFactory.LookupString(1648888533), uiObject, context)
    {
    }

    protected override bool IsAvailable()
    {
        UISprite iconSprite = MineriaExtensions.FindChildComponentByName<UISprite>(UIObject, MessageFactory.LookupString(1648887588));
        UI2DSprite portraitSprite = MineriaExtensions.GetChild<UI2DSprite>(UIObject, MessageFactory.LookupString(1648915679));
        if (GetBuilding() != null)
        {
            // Other type ids leave both sprites as they were.
            switch (GetBuilding().BuildingTypeId)
            {
                case 2L:
                case 59L:
                    iconSprite.gameObject.SetActive(true);
                    portraitSprite.gameObject.SetActive(false);
                    iconSprite.spriteName = MessageFactory.LookupString(1648888562);
                    break;
                case 1L:
                case 58L:
                    iconSprite.gameObject.SetActive(true);
                    portraitSprite.gameObject.SetActive(false);
                    iconSprite.spriteName = MessageFactory.LookupString(1648888548);
                    break;
                case 0L:
                case 61L:
                    iconSprite.gameObject.SetActive(false);
                    portraitSprite.gameObject.SetActive(true);
                    break;
            }
        }
        bool isActive = false;
        if (GetBuilding() != null && (GetCity().ijo == SlotInfo.CityMode.Own) && GetBuilding().State == Structure.StructureState.Complete)
        {
            isActive = GetBuilding().BuildingTypeId == 1L || GetBuilding().BuildingTypeId == 2L || GetBuilding().BuildingTypeId == 58L || GetBuilding().BuildingTypeId == 59L || GetBuilding().BuildingTypeId == 61L || GetBuilding().BuildingTypeId == 0L;
        }
        if (isActive)
        {
            MineriaExtensions.Grayscale(UIObject, GetBuilding().AccumulatedResource < 1f);
        }
        return isActive;
    }

    protected override void Execute()
    {
        GetCity().Harvest(GetBuilding());
        // The refresh is skipped once the control is disposed, so the child lookups in IsAvailable
        // never run on a disposed control.
        if (!IsDisposed)
        {
            IsAvailable();
        }
    }
}

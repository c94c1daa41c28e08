using UnityEngine;

public sealed class CityStatusWidget : ActionControlBase
{
    public CityStatusWidget(GameObject uiObject, DialogContext context) : base(MessageFactory.LookupString(1648888533), uiObject, context)
    {
    }

    /// <summary>
    /// Kinds 2/59 and 1/58 show one of two icon sprites, and kinds 0/61 show the portrait instead.
    /// Any other kind leaves visibility as it was.
    /// </summary>
    protected override bool __n7140236648578439ca8302fe()
    {
        UISprite iconSprite = MineriaExtensions.FindChildComponentByName<UISprite>(UIObject, MessageFactory.LookupString(1648887588));
        UI2DSprite portraitSprite = MineriaExtensions.GetChild<UI2DSprite>(UIObject, MessageFactory.LookupString(1648915679));
        if (oxn() != null)
        {
            switch (oxn().BuildingTypeId)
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
        // Active requires a building, a Normal or Boosted slot, State 1, and one of the six kinds
        // handled above.
        if (oxn() != null && (gzy().ijo == SlotInfo.CityMode.Own) && oxn().State == 1L)
        {
            isActive = oxn().BuildingTypeId == 1L || oxn().BuildingTypeId == 2L || oxn().BuildingTypeId == 58L || oxn().BuildingTypeId == 59L || oxn().BuildingTypeId == 61L || oxn().BuildingTypeId == 0L;
        }
        if (isActive)
        {
            // Grayed out while less than one unit has accumulated.
            MineriaExtensions.Grayscale(UIObject, oxn().AccumulatedResource < 1f);
        }
        return isActive;
    }

    protected override void __n089e137d8473cf24c73e4bb5()
    {
        // Collect runs first. The IsDisposed check then skips refreshing a widget that was
        // disposed during collection.
        gzy().Harvest(oxn());
        if (!IsDisposed)
        {
            __n7140236648578439ca8302fe();
        }
    }
}

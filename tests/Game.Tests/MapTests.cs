using UnityEngine;
using Xunit;

/// <summary>
/// The world map and the marches, through the first commit's dialogs against the server stand-in.
/// </summary>
[Collection("Engine frame loop")]
public class MapTests
{
    [Fact]
    public void AJumpOutsideTheContinentShowsTeleportDialogsMessage()
    {
        if (DialogHelper.GetRootObject() == null)
            DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
        Continent continent = new Continent { cce = "k1", cch = 1, ContinentWidth = 64, ContinentHeight = 64, SectionWidth = 8, SectionHeight = 8 };
        BundleOffer.Current = new BundleOffer { Continents = new[] { continent }, LoadingSectionWidth = 64, LoadingSectionHeight = 64 };
        TeleportDialog dialog = TeleportDialog.CreateTeleportDialog(continent);
        dialog.DialogObject.GetChild<UIInput>("Input_LocationX").value = "70";
        dialog.DialogObject.GetChild<UIInput>("Input_LocationY").value = "3";
        UICamera.Notify(dialog.DialogObject.GetChild("Button_Apply"), "OnClick", null);
        MessageBox2 refused = (MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
        Assert.NotNull(refused);
        Assert.Contains(refused.DialogObject.GetComponentsInChildren<UILabel>(), label => label.text == Localization.Get("S_05_008_003"));
        refused.CloseDialog();
        dialog.DialogObject.GetChild<UIInput>("Input_LocationX").value = "10";
        UICamera.Notify(dialog.DialogObject.GetChild("Button_Apply"), "OnClick", null);
        Assert.Equal(new Vector2(10f, 3f), ServiceHub.Scene.MainScene.nwd());
        dialog.CloseDialog();
    }
}

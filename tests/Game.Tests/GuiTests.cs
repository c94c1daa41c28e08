using System;
using System.IO;
using System.Linq;
using Mineria.GUI;
using UnityEngine;
using Xunit;

/// <summary>
/// Dialogs on a UI root as stubs/Player makes it: opening, buttons, taps on the background, closing.
/// </summary>
[Collection("Engine frame loop")]
public class GuiTests
{
    /// <summary>
    /// One root is shared by every test in this collection and is made only the first time.
    /// </summary>
    private static GameObject Root()
    {
        if (DialogHelper.GetRootObject() == null)
            DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
        return DialogHelper.GetRootObject();
    }

    [Fact]
    public void ConfirmButtonRunsTheCallbackAndTheDialogLeavesTheRoot()
    {
        GameObject root = Root();
        int pressed = -1;
        ConfirmDialog2 dialog = ConfirmDialog2.Open("title", "question");
        dialog.SetCallback(button => pressed = button);
        Assert.Same(root, dialog.DialogObject.transform.parent.gameObject);
        Assert.Equal("question", dialog.DialogObject.GetChild<UILabel>("Message").text);

        // No is the second button, so the callback gets 1.
        TestHost.Click(dialog.DialogObject.GetChild("No"));
        // One frame runs before the disposal and the root are checked.
        Engine.Tick(0.03f);

        Assert.Equal(1, pressed);
        Assert.True(dialog.IsDisposed);
        Assert.DoesNotContain(dialog.DialogObject, root.GetComponentsInChildren<Transform>().Select(t => t.gameObject));
    }

    [Fact]
    public void TappingTheBackgroundClosesLightDismissDialogsFromItsLayerUp()
    {
        Root();
        ButtonDialog lower = LayeredDialogAt(0), upper = LayeredDialogAt(1);

        // A tap on the upper dialog's background closes dialogs at its layer and above, so the
        // lower one at layer 0 stays open.
        TestHost.Click(upper.DialogObject.GetChild("Blocker"));
        Assert.True(upper.IsDisposed);
        Assert.False(lower.IsDisposed);

        UIDialog.ClearLightDismissDialogs();
        Assert.True(lower.IsDisposed);
    }

    [Fact]
    public void ChoosingAnotherLanguageStoresItAndStartsTheSplashOver()
    {
        // A fresh preferences file is needed, since the chosen language is stored.
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "GuiTests-" + Guid.NewGuid() + ".json"));
        LocalizationLanguage.CurrentLanguage = "English";
        LanguageSelector selector = new LanguageSelector(Root());

        TestHost.Click(selector.UIObject.GetChild("French"));

        Assert.Equal("French", LocalizationLanguage.CurrentLanguage);
        Assert.IsType<ServiceHub.Scene.SplashScene>(SceneManager.CurrentScene);
        // The border marks the chosen language.
        Assert.True(selector.UIObject.GetChild("French", "Border").activeSelf);
        SceneManager.CurrentScene.Dispose();
        selector.Dispose();
    }

    private static ButtonDialog LayeredDialogAt(int layer)
    {
        return UIDialog.CreateDialog<LayeredDialog>(Root(), "Dialog/Test", layer);
    }

    private sealed class LayeredDialog : ButtonDialog
    {
        /// <summary>
        /// Makes the dialog light-dismiss at the given layer, which decides which background taps
        /// close it.
        /// </summary>
        private void _InitializeDialog(int layer)
        {
            _backgroundMode = BackgroundMode.LightDismiss;
            _lightDismissLayer = layer;
        }
    }
}

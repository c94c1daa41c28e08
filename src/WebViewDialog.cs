/// <summary>
/// Opens a side panel whose title strip is as tall as the screen and a third as wide, then places a
/// transparent web view inside it with inset margins and loads the URL on a later update.
/// </summary>
public sealed class WebViewDialog : Mineria.GUI.UIDialog
{
	// Constructor
	public WebViewDialog()
	{
	}

	// Initializes the UI with the specified dialog object
	protected void _InitializeDialog(string header, string url)
	{
		_backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
		_fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
		var screenSize = ScreenInfo.GetSize();
		var uiTitle = DialogObject.GetChild<UISprite>("Frame/RightTitle");
		uiTitle.height = (int)screenSize.y;
		uiTitle.width = (int)(screenSize.x / 3.0f);
		// Shifts the dialog right by half the screen plus half the strip width.
		DialogObject.transform.localPosition = new UnityEngine.Vector3(screenSize.x / 2 + uiTitle.width / 2, 0.0f, DialogObject.transform.localPosition.z);
		var uiHeading = DialogObject.GetChild<UILabel>("Frame/RightTitle", "Label", "Text");
		uiHeading.text = header;
		// Margins in UI units are scaled to web view pixels; with screenSize.y 720 and
		// screenHeight 1440, the 128-unit top margin becomes 256 pixels.
		var cropTop = (int)(UniWebViewHelper.screenHeight * (128.0f / screenSize.y));
		var cropBottom = (int)(UniWebViewHelper.screenHeight * (32.0f / screenSize.y));
		var cropLeft = (int)(UniWebViewHelper.screenWidth * (40.0f / screenSize.x));
		var cropRight = (int)(UniWebViewHelper.screenWidth * ((uiTitle.width * 2.0f + 80.0f) / screenSize.x));
		var prLayoutControl = DialogObject.GetComponentInChildren<UniWebView>();
		prLayoutControl.autoShowWhenLoadComplete = true;
		prLayoutControl.insets = new UniWebViewEdgeInsets(cropTop, cropRight, cropBottom, cropLeft);
		prLayoutControl.SetBackgroundColor(new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f));
		// Loading and showing are deferred through UpdateManager.BeginInvoke rather than run
		// during initialization.
		Mineria.Utils.UpdateManager.BeginInvoke(() =>
		{
			prLayoutControl.load(url);
			prLayoutControl.Show();
		});
	}

	// Factory method
	public static WebViewDialog Open(string header, string url)
	{
		return Mineria.GUI.UIDialog.CreateDialog<WebViewDialog>(DialogHelper.GetRootObject(), "Dialog/BrowserDialog", header, url);
	}

}

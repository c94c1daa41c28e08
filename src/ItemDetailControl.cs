/// <summary>
/// Represents a control for displaying the details of an item
/// </summary>
public sealed class ItemDetailControl : Mineria.GUI.UIControl
{
	// Loader which stores the main prefab
	private Mineria.GUI.UIPrefabLoader _mainLoader;

	// Loader which stores the contents prefab
	private Mineria.GUI.UIPrefabLoader _contentLoader;

	// Label which stores the bottom text
	private UILabel _bottomLabel;

	// Label which stores the top text
	private UILabel _topLabel;

	// Data stored within this control
	private ItemDetailContent _data;

	// Constructor
	public ItemDetailControl(UnityEngine.GameObject prefab)
		: base("Guild_Portal", prefab)
	{
		// Child names must match the prefab hierarchy; lookups happen only once, here.
		_mainLoader = UIObject.GetComponent<Mineria.GUI.UIPrefabLoader>();
		_contentLoader = UIObject.GetChild<Mineria.GUI.UIPrefabLoader>("Contents");
		_bottomLabel = UIObject.GetChild<UILabel>("Bot", "Text");
		_topLabel = UIObject.GetChild<UILabel>("Top");
		UIObject.GetEventListener().onClick = _onClick;
	}

	// Gets the underlying data stored within this control
	public ItemDetailContent GetItem()
	{
		return _data;
	}

	// Sets the underlying data stored within this control
	public void SetItem(ItemDetailContent data)
	{
		_data = data;
		_updateView();
	}

	// Updates this controls view with the existing data
	private void _updateView()
	{
		// A null item leaves the previous contents on screen.
		if (_data != null)
		{
			_mainLoader.Prefab = _data.MainPrefab;
			_contentLoader.Prefab = _data.ContentPrefab;
			// A missing text shows as an empty label rather than keeping old text.
			_bottomLabel.text = (_data.BottomTextKey != null ? _data.BottomTextKey.Localize() : string.Empty);
			_topLabel.text = (_data.TopTextKey != null ? _data.TopTextKey.Localize() : string.Empty);
		}
	}

	// Handles a click event on actions
	private void _onClick(UnityEngine.GameObject prefab)
	{
		// Nothing happens on click without an item or without a click message.
		if (_data != null && _data.ClickMessageKey != null)
		{
			var message = _data.ClickMessageKey.Localize();
			// A message that localizes to empty or null shows no box.
			if (!string.IsNullOrEmpty(message))
			{
				MessageBox2.ShowBriefly(_data.ClickMessageKey.Localize());
			}
		}
	}

}

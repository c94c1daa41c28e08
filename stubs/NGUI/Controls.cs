// Part of the stand-in for the NGUI kit: inputs, progress bars, sliders, buttons and localized labels.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string mValue = "";

    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public string value
    {
        get => mValue;
        set
        {
            if (mValue == (value ?? "")) return;
            mValue = value ?? "";
            EventDelegate.Execute(onChange);
        }
    }

    // What the keyboard's return key does: runs the onSubmit delegates.
    public void Submit() => EventDelegate.Execute(onSubmit);
}

public class UIProgressBar : MonoBehaviour
{
    float mValue = 1f;
    UIWidget mFG;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    public float value
    {
        get => mValue;
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }

    // The bar's fill; on an object made from a placeholder prefab it is the child "Foreground", made on first use.
    public UIWidget foregroundWidget
    {
        get => mFG != null ? mFG : (mFG = transform.Find("Foreground")?.GetComponent<UISprite>());
        set => mFG = value;
    }
}

public class UISlider : UIProgressBar { }

public class UIButton : MonoBehaviour
{
    string mNormalSprite;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    // The sprite shown at rest: setting it shows it on the button's UISprite.
    public string normalSprite
    {
        get => mNormalSprite;
        set
        {
            mNormalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null) sprite.spriteName = value;
        }
    }

    void OnClick()
    {
        if (enabled) EventDelegate.Execute(onClick);
    }
}

public class UIButtonScale : MonoBehaviour { }

public class UILocalize : MonoBehaviour
{
    string mKey;

    // Setting the key shows its text (Localization.Get) on the object's label or sprite.
    public string key
    {
        get => mKey;
        set
        {
            mKey = value;
            OnLocalize();
        }
    }

    void Start() => OnLocalize();

    void OnLocalize()
    {
        if (string.IsNullOrEmpty(mKey)) return;
        if (!TryGetComponent(out UIWidget w)) w = GetComponent<UILabel>();
        if (w is UILabel label) label.text = Localization.Get(mKey);
        else if (w is UISprite sprite) sprite.spriteName = Localization.Get(mKey);
    }
}

/*
 * Wraps a UIInput on the control's own object and a child label found by a looked-up name.
 * Separate getters and setters expose the input's value and the label's text.
 */
using Mineria.GUI;
using UnityEngine;

public sealed class TextInputControl : UIControl
{
    private UIInput _input;
    private UILabel _label;

    public TextInputControl(GameObject uiObject) : base(MessageFactory.LookupString(1648939892), uiObject)
    {
        _input = UIObject.GetComponent<UIInput>();
        _label = MineriaExtensions.GetChild<UILabel>(UIObject, MessageFactory.LookupString(1648935345));
    }

    public string GetValue()
    {
        return _input.value;
    }

    public void SetValue(string value)
    {
        _input.value = value;
    }

    public string GetText()
    {
        return _label.text;
    }

    public void SetText(string text)
    {
        _label.text = text;
    }
}

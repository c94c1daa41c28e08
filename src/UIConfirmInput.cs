using Mineria.Data;

/// <summary>
/// An input whose text a validator checks as it changes; the state it sets (checking, valid,
/// invalid) shows on the input's mark.
/// </summary>
public sealed class UIConfirmInput : DisposableObject
{
    public enum InputState { None, Checking, Valid, Invalid }

    public delegate void UIConfirmInputValidator(UIConfirmInput input);

    readonly UIInput input;
    readonly EventDelegate onChange;
    UIConfirmInputValidator validator;
    InputState state;

    public UIConfirmInput(UIInput input)
    {
        this.input = input;
        onChange = new EventDelegate(() => { if (validator != null) validator(this); });
        input.onChange.Add(onChange);
    }

    public UIInput GetInput() { return input; }

    public InputState GetState() { return state; }

    public void SetState(InputState state)
    {
        this.state = state;
        input.gameObject.GetChild<UISprite>("State").spriteName = state.ToString();
    }

    public void SetValidator(UIConfirmInputValidator validator) { this.validator = validator; }

    protected override void _DisposeInternal()
    {
        input.onChange.Remove(onChange);
    }
}

public sealed partial class ArmyActionDialog : ButtonDialog
{
    public ArmyActionDialog()
    {
    }
    /// <summary>
    /// Maps the action to a prefab name, adds that prefab as a child of root and wires its click to
    /// ExecuteAction with the captured army and action. If the action has no case in the switch,
    /// spriteName stays null, no child is made and null is returned. The callers in
    /// _InitializeDialog call GetComponent on the result directly, so every action they pass must
    /// have a case here.
    /// </summary>
    private UnityEngine.GameObject CreateActionButton(UnityEngine.GameObject root, ServiceHub.Model.Army army, ArmyActionDialog.ArmyAction action)
    {
        string spriteName = null;
        switch (action)
        {
            case ArmyActionDialog.ArmyAction.Assist:
                spriteName = MessageFactory.LookupString(1648944961);
                break;
            case ArmyActionDialog.ArmyAction.ForceAssist:
                spriteName = MessageFactory.LookupString(1648944996);
                break;
            case ArmyActionDialog.ArmyAction.Locate:
                spriteName = MessageFactory.LookupString(1648902052);
                break;
            case ArmyActionDialog.ArmyAction.Portal:
                spriteName = MessageFactory.LookupString(1648944906);
                break;
            case ArmyActionDialog.ArmyAction.Recall:
                spriteName = MessageFactory.LookupString(1648944851);
                break;
            case ArmyActionDialog.ArmyAction.Rush:
                spriteName = MessageFactory.LookupString(1648944886);
                break;
            case ArmyActionDialog.ArmyAction.Combat:
                spriteName = MessageFactory.LookupString(1648944798);
                break;
        }
        UnityEngine.GameObject button = null;
        if (!string.IsNullOrEmpty(spriteName))
        {
            button = PrefabUtils.AddPrefabChild(spriteName, root);
            // The delegate ignores the clicked object; the army and action come from this call's
            // parameters, so each button keeps its own pair.
            MineriaExtensions.GetEventListener(button).onClick = delegate(UnityEngine.GameObject obj)
            {
                ExecuteAction(army, action);
            };
        }
        return button;
    }
    /// <summary>
    /// Runs when an action button is clicked. Only the Locate and Combat cases do any work.
    /// </summary>
    private void ExecuteAction(ServiceHub.Model.Army army, ArmyActionDialog.ArmyAction action)
    {
        switch (action)
        {
            case ArmyActionDialog.ArmyAction.Assist:
                break;
            case ArmyActionDialog.ArmyAction.ForceAssist:
                break;
            case ArmyActionDialog.ArmyAction.Locate:
                // Reads the army's current located point and moves the main scene's focus to that
                // map, converting the point through PointF to a Vector2.
                LocatedPointF point = army.CurrentMapPoint;
                ServiceHub.Scene.MainScene.FocusToMapPoint(point.Map, (UnityEngine.Vector2)(Mineria.Data.PointF)point);
                break;
            case ArmyActionDialog.ArmyAction.Portal:
                break;
            case ArmyActionDialog.ArmyAction.Recall:
                break;
            case ArmyActionDialog.ArmyAction.Rush:
                break;
            case ArmyActionDialog.ArmyAction.Combat:
                // Combat hands off to SendAttack, which checks the army state and sends the
                // request.
                this.SendAttack(army);
                break;
        }
    }
    /// <summary>
    /// Sends a battle request for the army unless the map view reports that the army is already
    /// under attack. The request carries the player's main city continent number and X/Y
    /// coordinates, plus the army id. long.Parse throws if ArmyID is not a plain integer string.
    /// The response arrives later through OnAttackResponse.
    /// </summary>
    private void SendAttack(ServiceHub.Model.Army army)
    {
        if (!MapViewManager.Instance.IsArmyUnderAttack(army))
        {
            CommandBase<BattleRequestPayload, BattleResponsePayload> command = new AttackRequestBuilder().Send(new BattleRequestPayload(){ChannelId = PlayerState.Current.MainCity.Continent.Number, PlayerX = PlayerState.Current.MainCity.X, PlayerY = PlayerState.Current.MainCity.Y, ArmyId = long.Parse(army.ArmyID)});
            // Adding to GetCallback() combines the delegates, so a callback already set on the
            // command still runs alongside OnAttackResponse.
            command.SetCallback(command.GetCallback() + new CommandBase<BattleRequestPayload, BattleResponsePayload>.Callback(this.OnAttackResponse));
        }
        else
        {
            // No request is sent in this case; the player only sees the brief error for an
            // attacking source that is itself under attack.
            MessageBox2.ShowBriefly(ServerErrorCode.ERROR_ATTACK_SOURCE_UNDER_ATTACK);
        }
    }
    /// <summary>
    /// Picks the buttons from two facts: whether the army is marching and whether the current
    /// player owns it. An owned marching army gets Portal, Recall, Locate and Rush. An owned army
    /// that is not marching gets Locate, Rush and Combat. Any army the player does not own gets
    /// Assist, ForceAssist and Locate, marching or not. Array order is the top-to-bottom order of
    /// the vertical layout.
    /// </summary>
    protected void _InitializeDialog(UnityEngine.Rect area, ServiceHub.Model.Army army)
    {
        // Light dismiss with no full-screen effect, so the dialog sits over the map like a popup.
        _backgroundMode = Mineria.GUI.UIDialog.BackgroundMode.LightDismiss;
        _fullScreenEffect = Mineria.GUI.UIDialog.FullScreenEffect.Disabled;
        UIWidget[] buttons;
        if (army.IsMarching)
        {
            if (army.IsOwnedBy(PlayerState.Current))
            {
                buttons = new UIWidget[4];
                buttons[0] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Portal).GetComponent<UIWidget>();
                buttons[1] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Recall).GetComponent<UIWidget>();
                buttons[2] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Locate).GetComponent<UIWidget>();
                buttons[3] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Rush).GetComponent<UIWidget>();
            }
            else
            {
                buttons = new UIWidget[3];
                buttons[0] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Assist).GetComponent<UIWidget>();
                buttons[1] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.ForceAssist).GetComponent<UIWidget>();
                buttons[2] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Locate).GetComponent<UIWidget>();
            }
        }
        else if (army.IsOwnedBy(PlayerState.Current))
        {
            buttons = new UIWidget[3];
            buttons[0] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Locate).GetComponent<UIWidget>();
            buttons[1] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Rush).GetComponent<UIWidget>();
            buttons[2] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Combat).GetComponent<UIWidget>();
        }
        else
        {
            buttons = new UIWidget[3];
            buttons[0] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Assist).GetComponent<UIWidget>();
            buttons[1] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.ForceAssist).GetComponent<UIWidget>();
            buttons[2] = this.CreateActionButton(DialogObject, army, ArmyActionDialog.ArmyAction.Locate).GetComponent<UIWidget>();
        }
        this.SetTitle(Localization.Get(MessageFactory.LookupString(1648944804)));
        // Lays out the buttons vertically in array order within the given area; the title must be
        // set before this call.
        this.PlaceButtons(area, buttons, 16f, 12f, 20f, 6f, ButtonDialog.ButtonLayout.Vertical);
    }
    /// <summary>
    /// Creates the dialog under the shared dialog root from a looked-up prefab name, passing the
    /// same area and army that _InitializeDialog takes.
    /// </summary>
    public static ArmyActionDialog OpenForArmy(UnityEngine.Rect area, ServiceHub.Model.Army army)
    {
        return Mineria.GUI.UIDialog.CreateDialog<ArmyActionDialog>(DialogHelper.GetRootObject(), MessageFactory.LookupString(1648885934), area, army);
    }
    /// <summary>
    /// On a response with no error, shows a brief success message, refreshes the army's continent
    /// in the map view, stores the returned army in the player's report and closes the dialog. When
    /// Error is set, nothing happens here and the dialog stays open.
    /// </summary>
    private void OnAttackResponse(BattleResponsePayload response, PropertyChange change)
    {
        if (response.Error == null)
        {
            MessageBox2.ShowBriefly(Localization.Get(MessageFactory.LookupString(1648890270)));
            MapViewManager.Instance.RefreshArmyContinent(response.Army);
            PlayerState.Current.Report.PutArmy(response.Army);
            CloseDialog();
        }
    }
}

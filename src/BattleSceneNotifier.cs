/*
 * Change notifier that, on each notification, defers a check to the update loop. If the battle
 * scene is current, it sets a static flag; otherwise it shows the time-expired blocker message.
 */
using Mineria.Network;
using Mineria.Utils;
using System;

public sealed class BattleSceneNotifier : IChangeNotifier
{
    public static bool battleSceneEntered;
    /// <summary>
    /// Created on the first Notify and reused afterwards, so repeated notifications allocate no new
    /// delegates.
    /// </summary>
    private static System.Action cachedHandler;

    public BattleSceneNotifier()
    {
    }

    public int MessageId => 
        -4;

    public string Name => 
        base.GetType().Name;

    /// <summary>
    /// Carries no payload: the getter returns null and the setter discards the value.
    /// </summary>
    public object Request
    {
        get
        {
            return null;
        }
        set
        {
        }
    }

    public object Response => 
        null;

    public Type RequestType => 
        typeof(BaseRequest);

    public Type ResponseType => 
        typeof(BaseResponse);

    public bool IsPersistent => 
        false;

    public void Notify(PropertyChange a)
    {
        if (cachedHandler == null)
        {
            cachedHandler = new System.Action(BattleSceneNotifier.OnChangeDispatched);
        }
        // OnChangeDispatched runs later through UpdateManager rather than inside the notification
        // call.
        UpdateManager.BeginInvoke(cachedHandler);
    }

    public static void ShowUnavailableMessage()
    {
        MessageBox.Show(Localization.Get("Mainmenu_blockerMenuText"), Localization.Get("Mainmenu_blockerMenuTimeExpired"), false, false);
    }

    private static void OnChangeDispatched()
    {
        if (Mineria.GUI.SceneManager.CurrentScene is ServiceHub.Scene.BattleScene)
        {
            battleSceneEntered = true;
        }
        else
        {
            ShowUnavailableMessage();
        }
    }
}

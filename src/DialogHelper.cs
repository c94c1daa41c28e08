/*
 * Holds UI state and helpers shared through static fields: a palette of fixed colours, camera axes
 * with hard-coded fallbacks, a cached camera, the dialog root and its body child, a one-shot
 * pending load task and a text-measuring label. Setters and getters pair up on the same fields, so
 * whatever a caller last stored is what every later caller sees. SetRootObject has to run before
 * GetDialogBody returns anything, and SetPendingLoadTask decides what the next RunPendingOrSplash
 * does.
 */
using Mineria.GUI;
using ServiceHub.GUI.Dialog;
using ServiceHub.Scene;
using UnityEngine;

public sealed class DialogHelper
{
    /// <summary>
    /// Each colour getter returns its Color32 field through Unity's implicit conversion, which
    /// divides each channel by 255; orange (255, 97, 49) comes back as about (1, 0.38, 0.19) with
    /// alpha 1.
    /// </summary>
    public static Color GetLightGrayColor()
    {
        return DialogHelper.lightGray;
    }

    public static Color GetGrayColor()
    {
        return DialogHelper.gray;
    }

    public static Color GetOrangeColor()
    {
        return DialogHelper.orange;
    }

    public static Color GetRedOrangeColor()
    {
        return DialogHelper.redOrange;
    }

    public static Color GetRedColor()
    {
        return DialogHelper.red;
    }

    public static Color GetGreenColor()
    {
        return DialogHelper.green;
    }

    public static Color GetBlueColor()
    {
        return DialogHelper.blue;
    }

    public static Color GetGoldColor()
    {
        return DialogHelper.gold;
    }

    public static Color GetPurpleColor()
    {
        return DialogHelper.purple;
    }

    public static Color GetAmberColor()
    {
        return DialogHelper.amber;
    }

    public static Color GetCreamColor()
    {
        return DialogHelper.cream;
    }

    /// <summary>
    /// Reads Camera.main on each call rather than cachedCamera, and the up and right getters do the
    /// same. The fallbacks form a near-orthonormal set: forward and up have unit length and a dot
    /// product of about zero.
    /// </summary>
    public static Vector3 GetDefaultForward()
    {
        Vector3 result;
        if (Camera.main != null)
        {
            result = Camera.main.transform.forward;
        }
        else
        {
            result = DialogHelper.defaultForward;
        }
        return result;
    }

    public static Vector3 GetDefaultUp()
    {
        Vector3 result;
        if (Camera.main != null)
        {
            result = Camera.main.transform.up;
        }
        else
        {
            result = DialogHelper.defaultUp;
        }
        return result;
    }

    public static Vector3 GetDefaultRight()
    {
        Vector3 result;
        if (Camera.main != null)
        {
            result = Camera.main.transform.right;
        }
        else
        {
            result = DialogHelper.defaultRight;
        }
        return result;
    }

    /// <summary>
    /// Caches Camera.main when the cache is null; Unity's == null also holds for a destroyed
    /// camera, so a destroyed cache is re-read, and SetCamera(null) has the same effect on the next
    /// call.
    /// </summary>
    public static Camera GetCamera()
    {
        if (DialogHelper.cachedCamera == null)
        {
            DialogHelper.cachedCamera = Camera.main;
        }
        return DialogHelper.cachedCamera;
    }

    public static void SetCamera(Camera camera)
    {
        DialogHelper.cachedCamera = camera;
    }

    public static GameObject GetRootObject()
    {
        return DialogHelper.rootObject;
    }

    /// <summary>
    /// Keeps dialogBody in step with the root: a new root looks up its named child, a null root
    /// clears it.
    /// </summary>
    public static void SetRootObject(GameObject root)
    {
        DialogHelper.rootObject = root;
        if (DialogHelper.rootObject != null)
        {
            DialogHelper.dialogBody = DialogHelper.rootObject.GetChild(MessageFactory.LookupString(1648972315));
        }
        else
        {
            DialogHelper.dialogBody = null;
        }
    }

    public static GameObject GetDialogBody()
    {
        return DialogHelper.dialogBody;
    }

    public static void SetPendingLoadTask(IFlushable task)
    {
        DialogHelper.pendingLoadTask = task;
    }

    /// <summary>
    /// Clears the field before Flush, so each stored task runs once and a task stored during Flush
    /// survives for the next call.
    /// </summary>
    public static void RunPendingOrSplash()
    {
        if (DialogHelper.pendingLoadTask != null)
        {
            IFlushable task = DialogHelper.pendingLoadTask;
            DialogHelper.pendingLoadTask = null;
            task.Flush();
        }
        else
        {
            SplashScene.poo();
        }
    }

    /// <summary>
    /// Finds the named TextMesh on first use and keeps it; sizes text from its renderer's world
    /// bounds, dropping z in the Vector2 conversion, then empties the label again.
    /// </summary>
    public static Vector2 MeasureTextSize(string text)
    {
        if (DialogHelper.measureLabel == null)
        {
            GameObject gameObject = GameObject.Find(MessageFactory.LookupString(1648915634));
            DialogHelper.measureLabel = gameObject.GetComponent<TextMesh>();
        }
        DialogHelper.measureLabel.text = text;
        Vector2 result = DialogHelper.measureLabel.GetComponent<Renderer>().bounds.size;
        DialogHelper.measureLabel.text = string.Empty;
        return result;
    }

    /// <summary>
    /// False with no current scene; true while its loading display is visible or when it is a
    /// BattleScene.
    /// </summary>
    public static bool IsLoadingOrBattle()
    {
        bool result = false;
        if (SceneManager.CurrentScene != null)
        {
            if (SceneManager.CurrentScene.IsLoadingVisible)
            {
                result = true;
            }
            else if (SceneManager.CurrentScene is BattleScene)
            {
                result = true;
            }
        }
        return result;
    }

    public static bool HasFullScreenDialog()
    {
        return UIDialog.GetFirstDialogOfType(typeof(FullScreenDialog)) != null;
    }

    private static Color32 lightGray = new Color32(187, 187, 187, byte.MaxValue);

    private static Color32 gray = new Color32(158, 158, 158, byte.MaxValue);

    private static Color32 orange = new Color32(byte.MaxValue, 97, 49, byte.MaxValue);

    private static Color32 redOrange = new Color32(byte.MaxValue, 50, 0, byte.MaxValue);

    private static Color32 red = new Color32(byte.MaxValue, 0, 0, byte.MaxValue);

    private static Color32 green = new Color32(156, byte.MaxValue, 0, byte.MaxValue);

    private static Color32 blue = new Color32(60, 202, byte.MaxValue, byte.MaxValue);

    private static Color32 gold = new Color32(byte.MaxValue, 211, 115, byte.MaxValue);

    private static Color32 purple = new Color32(184, 77, 241, byte.MaxValue);

    private static Color32 amber = new Color32(238, 124, 9, byte.MaxValue);

    private static Color32 cream = new Color32(byte.MaxValue, byte.MaxValue, 214, byte.MaxValue);

    private static Vector3 defaultForward = new Vector3(0.4685431f, -0.7489558f, 0.468543f);

    private static Vector3 defaultUp = new Vector3(0.5295918f, 0.6626199f, 0.5295917f);

    /// <summary>
    /// About 0.99 long rather than 1, and orthogonal to both fallbacks above.
    /// </summary>
    private static Vector3 defaultRight = new Vector3(0.7f, 0f, -0.7f);

    private static GameObject rootObject;

    private static GameObject dialogBody;

    /// <summary>
    /// Nothing here assigns it; RegionMapDialog.OpenRegionMap passes it to each new map dialog.
    /// </summary>
    public static Material BackgroundMaterial;

    private static Camera cachedCamera;

    private static IFlushable pendingLoadTask;

    private static TextMesh measureLabel;
}

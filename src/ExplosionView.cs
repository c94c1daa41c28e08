using System.Collections.Generic;
using Mineria.Utils;
using UnityEngine;

/// <summary>
/// Battle effects: an effect prefab shown at a point for a second, its object kept in a pool for the
/// next effect (NotifyExplosion) or released (SingleShot).
/// </summary>
public static class ExplosionView
{
    public static void NotifyExplosion(Vector3 position, string effect, List<GameObject> pool, Transform parent)
    {
        GameObject view = pool.Find(spent => spent.name == effect);
        if (view == null)
        {
            view = PrefabUtils.LoadInstance(effect);
            view.name = effect;
        }
        else
            pool.Remove(view);
        Show(view, position, parent);
        UpdateManager.BeginInvoke(() =>
        {
            view.SetActive(false);
            pool.Add(view);
        }, 1f);
    }

    public static void SingleShot(Vector3 position, string effect, Transform parent)
    {
        GameObject view = PrefabUtils.LoadInstance(effect);
        Show(view, position, parent);
        UpdateManager.BeginInvoke(() => PrefabUtils.ReleaseObject(ref view), 1f);
    }

    private static void Show(GameObject view, Vector3 position, Transform parent)
    {
        view.transform.parent = parent;
        view.transform.localPosition = position;
        view.SetActive(true);
    }
}

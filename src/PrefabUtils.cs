/*
 * Static helpers for Unity objects: checking and instantiating prefabs from Resources, finding or
 * creating singleton components, disposing and destroying objects, and shallow copying.
 * ResourceExists caches only paths that loaded successfully, so a failed check is retried on every
 * call. AddPrefabChild parents the new instance under a given object and updates widget depths,
 * and its generic overload then fetches a component from that instance. GetOrCreateSingleton is
 * gated by ActiveSessionId. DisposeObject and ReleaseObject dispose the object and destroy it
 * immediately.
 */
#pragma warning disable
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UObject = UnityEngine.Object;

public static class PrefabUtils {
  /// <summary>
  /// When set, GetOrCreateSingleton returns null unless ScreenInfo.GetThreadId() equals this id; null means
  /// no restriction.
  /// </summary>
  public static int? ActiveSessionId;

  /// <summary>
  /// 缓存一些已经验证过存在的Res路径
  /// </summary>
  static HashSet<string> GObjectExists = new HashSet<string>();

  /// <summary>
  /// 在Resource文件夹检验分析路径指定object是否存在
  /// </summary>
  public static bool ResourceExists(string path) {
    bool rtn = true;
    if (!GObjectExists.Contains(path)) {
      // Double-checked locking: the outer Contains skips the lock for known paths, and the inner
      // one stops two threads from loading the same path.
      lock (GObjectExists) {
        if (!GObjectExists.Contains(path)) {
          try {
            UObject RESSource = Resources.Load(path);
            if (RESSource != null) {
              GObjectExists.Add(path);
            } else {
              rtn = false;
            }
          } catch (Exception ex) {
            // A load error counts as missing rather than propagating to the caller.
            rtn = false;
          }
        }
      }
    }

    return rtn;
  }

  /// <summary>
  /// 在Resource文件夹，通过加载prefab使实例化一个prefab，并把它放置到场景下
  /// </summary>
  public static GameObject LoadInstance(string path) {
    GameObject instantiateObj = null;
    UObject obj = Resources.Load(path);
    if (obj != null) {
      // If the loaded asset is not a GameObject, the as cast gives null, so the caller gets null
      // just as for a missing path.
      instantiateObj = UObject.Instantiate(obj) as GameObject;
    }
    return instantiateObj;
  }

  /// <summary>
  /// 在Resource文件夹，通过加载prefab使实例化一个prefab，并把它放置到父物体下
  /// </summary>
  public static GameObject AddPrefabChild(string path, GameObject objParent) {
    GameObject instantiateObj = null;
    UObject obj = Resources.Load(path);
    if (obj != null) {
      instantiateObj = NGUITools.AddChild(objParent, obj as GameObject);
      DepthSorter.UpdateDepths(instantiateObj, UIRect.AnchorUpdate.OnEnable);
    }

    return instantiateObj;
  }

  /// <summary>
  /// 在Resource文件夹，通过加载prefab使实例化一个prefab，并把它放置到父物体下
  /// </summary>
  public static T AddPrefabChild<T>(string path, GameObject objParent) where T : class {
    GameObject instantiateObj = AddPrefabChild(path, objParent);

    // The path must load, since GetComponent is called on the result directly. A missing component
    // yields null.
    T retComponent = instantiateObj.GetComponent(typeof(T)) as T;
    return retComponent;
  }


  /// <summary>
  /// 获取选定类型的实例,这是针对MonoBehaviour类型，如果对象不存在则创建新对象)
  /// </summary>
  public static T GetOrCreateSingleton<T>() where T : MonoBehaviour {
    T t = null;
    // With no session id set, any caller may proceed. Otherwise, when ScreenInfo.GetThreadId
    // returns a different value, null is returned without searching.
    if (ActiveSessionId == null || ScreenInfo.GetThreadId() == ActiveSessionId.Value) {
      try {  //请不要删除try...catch
        t = UObject.FindObjectOfType(typeof(T)) as T;
        if (object.Equals(t, null)) {
          // When no instance exists, a new GameObject named after the type's full name hosts a
          // fresh component, and DontDestroyOnLoad keeps it across scene loads.
          GameObject tGameObject = new GameObject(typeof(T).FullName);
          UObject.DontDestroyOnLoad(tGameObject);
          t = tGameObject.AddComponent<T>();
        }
      } catch (Exception ex) {
        // For this one ArgumentException message, the method returns whatever t holds, possibly
        // null, instead of logging and rethrowing.
        if (ex is System.ArgumentException && ex.ToString().Contains("Argument is not a valid FileIndex.")) {
          return t;
        } else {
          Debug.LogError(string.Format("ExceptionMessage: {0}\n\nStackTrace: {1}", ex.ToString(), ex.StackTrace));
          // The log line preserves the original stack trace, because throw ex restarts the trace
          // from here.
          throw ex;
        }
      }
    }
    return t;
  }

  /// <summary>
  /// destroy对象，并释放相关内存资源
  /// (优化快速删除并释放资源,必须保证该对象已经确定生命周期结束状态)
  /// </summary>
  public static void DisposeObject<T>(T t) {
    // Null input is a no-op.
    if (!object.Equals(t, null)) {
      IDisposable iDisposable = t as IDisposable;//释放内存资源
      if (iDisposable != null) {
        iDisposable.Dispose();
      }

      // GameObjects and Texture2D are destroyed immediately after any Dispose call. The texture
      // call passes true, which allows asset textures to be destroyed as well.
      if (t is GameObject) {
        UObject.DestroyImmediate(t as GameObject);
      }

      if (t is Texture2D) {
        UObject.DestroyImmediate(t as Texture2D, true);
      }
    }
  }

  /// <summary>
  /// destroy引用，且释放相关内存资源
  /// (优化快速删除并释放资源,必须保证该对象已经确定生命周期结束状态)
  /// </summary>
  public static void ReleaseObject<T>(ref T t) {
    DisposeObject<T>(t);
    // This resets the caller's variable so it no longer points at the destroyed object.
    t = default(T);
  }

  /// <summary>
  /// 拷贝一组对象
  /// </summary>
  /// <param name="args">需拷贝的对象</param>
  /// <returns>拷贝出来的对象</returns>
  public static T[] CloneArray<T>(T[] args) {
    // This is a shallow copy, so reference-type elements are shared with the source. A null array
    // throws.
    T[] returnArgs = new T[args.Length];
    Array.Copy(args, returnArgs, args.Length);
    return returnArgs;
  }

  /// <summary>
  /// 通过ICloneable拷贝对象
  /// </summary>
  public static T CloneValue<T>(this T obj) {
    T retval;
    retval = default(T);
    // Values that are not ICloneable return default(T), not the input.
    if (obj is ICloneable) {
      retval = (T)((ICloneable)obj).Clone();
    }
    return retval;
  }
}

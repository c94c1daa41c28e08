using UnityEngine;

/// <summary>
/// Places UI objects on the screen.
/// </summary>
public static class LayoutManager
{
    /// <summary>
    /// Puts the object at the centre of its parent (the UI root's centre is the screen's).
    /// </summary>
    public static void StaticPositionInCenter(GameObject go)
    {
        go.transform.localPosition = new Vector3(0f, 0f, go.transform.localPosition.z);
    }
}

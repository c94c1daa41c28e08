public sealed partial class RadialMenuController
{
    /// <summary>
    /// None is 0, so a new field of this type starts as None.
    /// </summary>
    private enum DragMode { None, Rotate, Zoom }
}

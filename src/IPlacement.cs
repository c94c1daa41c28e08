/// <summary>
/// Reports a world position and a separate offset as Unity vectors.
/// </summary>
public interface IPlacement
{
    UnityEngine.Vector3 GetPosition();
    UnityEngine.Vector3 GetOffset();
}

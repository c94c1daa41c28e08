/// <summary>
/// Resolves a TargetInfo from a rectangle, or a byte from coordinates and a target.
/// </summary>
public interface ITargetResolver {
    TargetInfo ResolveTarget(Mineria.Data.Rectangle area);
    byte ResolveTarget(int x, int y, TargetInfo target);
}

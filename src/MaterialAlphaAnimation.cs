using UnityEngine;

/// <summary>
/// Fades the alpha of a material: from StartAlpha to MiddleAlpha over EntrancePeriod, held for
/// StaticPeriod, then to EndAlpha over ExitPeriod, each time StartAnimation is called.
/// </summary>
public sealed class MaterialAlphaAnimation : MonoBehaviour
{
    public Material Target;
    public float StartAlpha;
    public float MiddleAlpha;
    public float EndAlpha;
    public float EntrancePeriod;
    public float StaticPeriod;
    public float ExitPeriod;
    private float elapsed = -1f;

    public void StartAnimation()
    {
        elapsed = 0f;
    }

    private void Update()
    {
        if (elapsed < 0f || Target == null)
            return;
        elapsed += Time.deltaTime;
        float alpha;
        if (elapsed < EntrancePeriod)
            alpha = Mathf.Lerp(StartAlpha, MiddleAlpha, elapsed / EntrancePeriod);
        else if (elapsed < EntrancePeriod + StaticPeriod)
            alpha = MiddleAlpha;
        else if (elapsed < EntrancePeriod + StaticPeriod + ExitPeriod)
            alpha = Mathf.Lerp(MiddleAlpha, EndAlpha, (elapsed - EntrancePeriod - StaticPeriod) / ExitPeriod);
        else
        {
            alpha = EndAlpha;
            elapsed = -1f;
        }
        Color color = Target.color;
        color.a = alpha;
        Target.color = color;
    }
}

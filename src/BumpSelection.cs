using UnityEngine;

/// <summary>
/// Bumps a selected object: it grows by the amount given and settles back to its size.
/// </summary>
public sealed class BumpSelection : MonoBehaviour
{
    const float Seconds = 0.25f;
    Vector3 size;
    float amount, elapsed;

    public static void Bump(GameObject target, float amount)
    {
        BumpSelection bump = target.GetComponent<BumpSelection>();
        if (bump == null)
        {
            bump = target.AddComponent<BumpSelection>();
            bump.size = target.transform.localScale;
        }
        bump.amount = amount;
        bump.elapsed = 0f;
        bump.enabled = true;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / Seconds);
        transform.localScale = size * (1f + amount * Mathf.Sin(t * Mathf.PI));
        if (t >= 1f)
            enabled = false;
    }
}

using UnityEngine;

/// <summary>
/// Shrinks its object to nothing over a short time, then destroys it.
/// </summary>
public sealed class ShrinkAndDestroy : MonoBehaviour
{
    const float Seconds = 0.3f;
    Vector3 size;
    float elapsed;

    void Start()
    {
        size = transform.localScale;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        transform.localScale = size * Mathf.Max(0f, 1f - elapsed / Seconds);
        if (elapsed >= Seconds)
            Destroy(gameObject);
    }
}

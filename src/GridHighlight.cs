/*
 * Draws a translucent overlay mesh over the free part of a grid and fades it with a
 * MaterialAlphaAnimation on a child object. SetGrid rebuilds the mesh: each occupied cell marks
 * its four corner points as blocked, and a square of the cell size is emitted for each point left
 * unblocked. SetActive switches between holding the alpha steady at MiddleAlpha and fading out.
 * Disposal writes StartAlpha back into the material and releases the object.
 */
using System.Collections.Generic;
using UnityEngine;
using Mineria.Data;
using Mineria.GUI;

public sealed class GridHighlight : DisposableObject
{
    MaterialAlphaAnimation mao_fade;
    bool isOn;
    GameObject shadow;
    float size;
    IGrid _grid;

    public GridHighlight(Transform parent, Material mat)
    {
        shadow = new GameObject(MessageFactory.LookupString(1648895455));
        shadow.transform.parent = parent;
        shadow.SetActive(false);
        mao_fade = shadow.AddComponent<MaterialAlphaAnimation>();
        mao_fade.Target = mat;
        mao_fade.StartAlpha = 0f;
        // Alpha rises from 0 to 0.2 over a 0.3 entrance, holds for 1.5 and falls back to 0 over 1.
        mao_fade.MiddleAlpha = 0.2f;
        mao_fade.EndAlpha = 0f;
        mao_fade.EntrancePeriod = 0.3f;
        mao_fade.StaticPeriod = 1.5f;
        mao_fade.ExitPeriod = 1f;
    }

    public float GetMiddleAlpha()
    {
        return mao_fade.MiddleAlpha;
    }

    public void SetMiddleAlpha(float value)
    {
        // While active, start, end and middle alphas all take the value so the level stays
        // constant; while inactive, only the peak of the next fade changes.
        if (IsActive())
            mao_fade.StartAlpha = mao_fade.EndAlpha = mao_fade.MiddleAlpha = value;
        else
            mao_fade.MiddleAlpha = value;
    }

    public bool IsActive()
    {
        return isOn;
    }

    public void SetActive(bool value)
    {
        if (isOn != value)
        {
            // Turning on pins start and end to the middle alpha, so later animations hold steady;
            // turning off fades to zero after a shorter 0.7 hold.
            if (value)
                mao_fade.StartAlpha = mao_fade.EndAlpha = mao_fade.MiddleAlpha;
            else
            {
                mao_fade.EndAlpha = 0f;
                mao_fade.StaticPeriod = 0.7f;
                mao_fade.StartAnimation();
            }
            isOn = value;
        }
    }

    public GameObject GetHighlightObject()
    {
        return shadow;
    }

    public float GetCellSize()
    {
        return size;
    }

    public void SetCellSize(float value)
    {
        size = value;
    }

    public IGrid GetGrid()
    {
        return _grid;
    }

    public void SetGrid(IGrid value)
    {
        _grid = value;
        RebuildMesh();
    }

    protected override void _DisposeInternal()
    {
        // Writes StartAlpha back into the material so it does not keep the alpha of an interrupted
        // fade.
        if (mao_fade != null && mao_fade.Target != null)
        {
            var color = mao_fade.Target.color;
            color.a = mao_fade.StartAlpha;
            mao_fade.Target.color = color;
        }
        PrefabUtils.ReleaseObject(ref shadow);
    }

    bool isEmptyAt(int x, int y)
    {
        var isEmpty = true;
        // A null grid and out-of-range coordinates count as empty; inside the grid, GetCell
        // returning true means empty.
        if (_grid != null && 0 <= x && x < _grid.GetWidth() && 0 <= y && y < _grid.GetHeight())
            isEmpty = _grid.GetCell(x, y);
        return isEmpty;
    }

    void RebuildMesh()
    {
        var vertices = new List<Vector3>();
        var uv = new List<Vector2>();
        var triangles = new List<int>();
        if (_grid != null)
        {
            // One point larger in each dimension so corners on the far edges exist; a 3 by 2 grid
            // gives a 4 by 3 map.
            var blocked = new BoolGrid(_grid.GetWidth() + 1, _grid.GetHeight() + 1);
            for (var x = 0; x < _grid.GetWidth(); x++)
                for (var y = 0; y < _grid.GetHeight(); y++)
                {
                    if (!isEmptyAt(x, y))
                        blocked[x, y] = blocked[x + 1, y] = blocked[x, y + 1] = blocked[x + 1, y + 1] = true;
                }
            for (var x = 0; x < blocked.GetWidth(); x++)
                for (var y = 0; y < blocked.GetHeight(); y++)
                {
                    // Point x is placed at size * (x - width/2 - 0.5): for width 4 and size 1, x =
                    // 0 gives -2.5 and x = 4 gives 1.5.
                    if (!blocked.GetCell(x, y))
                        CoordinateHelper.CreateRectZ(vertices, uv, triangles,
                            new Vector2(size * (x - _grid.GetWidth() / 2f - 0.5f), size * (y - _grid.GetHeight() / 2f - 0.5f)),
                            new Vector2(size, size), new Rect(0f, 0f, 0.5f, 0.5f));
                }
        }
        if (shadow != null)
        {
            var meshFilter = shadow.GetComponent<MeshFilter>();
            if (meshFilter == null)
                meshFilter = shadow.AddComponent<MeshFilter>();
            var meshRenderer = shadow.GetComponent<MeshRenderer>();
            if (meshRenderer == null)
                meshRenderer = shadow.AddComponent<MeshRenderer>();
            meshFilter.mesh = new Mesh() { vertices = vertices.ToArray(), uv = uv.ToArray(), triangles = triangles.ToArray() };
            meshRenderer.sharedMaterial = mao_fade.Target;
            shadow.SetActive(true);
            // When inactive, the fade restarts from zero with the full 1.5 hold; when active, the
            // pinned alphas keep the level steady.
            if (!IsActive())
            {
                mao_fade.StaticPeriod = 1.5f;
                mao_fade.StartAlpha = 0f;
            }
            mao_fade.StartAnimation();
        }
    }
}

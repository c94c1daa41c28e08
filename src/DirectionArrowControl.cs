/*
 * Places an arrow widget at the scaled offset between a stored target point and a given center,
 * and shows it only while that offset stays within range. Both axes are multiplied by 4, and the
 * arrow stays visible only while each offset is under 200 in magnitude.
 */
using System;
using Mineria.GUI;
using UnityEngine;

public sealed class DirectionArrowControl : UIControl
{
    private Vector2 _targetPosition;

    public DirectionArrowControl(String name, GameObject parent, Vector2 targetPosition)
        : base(name, parent)
    {
        _targetPosition = targetPosition;
        UIObject.transform.localScale = new Vector3(1f, 1.47f, 1f);
        UIObject.transform.localRotation = Quaternion.Euler(0f, 0f, -45f);
    }

    public Vector2 GetTargetPosition()
    {
        return _targetPosition;
    }

    public void SetTargetPosition(Vector2 targetPosition)
    {
        _targetPosition = targetPosition;
    }

    public Boolean UpdatePointer(Vector2 center)
    {
        float offsetX = (_targetPosition.x - center.x) * 4f;
        float offsetY = (_targetPosition.y - center.y) * 4f;
        UIObject.transform.localPosition = new Vector3(offsetX, offsetY, 0f);
        // With target (60, 10) and center (0, 0), the offsets are (240, 40), so the arrow is
        // hidden and false is returned.
        UIObject.SetActive(Math.Abs(offsetX) < 200f && Math.Abs(offsetY) < 200f);
        return UIObject.activeSelf;
    }
}

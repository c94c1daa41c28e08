using UnityEngine;

/// <summary>
/// A sprite that shows one of several sprite names, chosen by Index.
/// </summary>
public class UISpriteArray : MonoBehaviour
{
    public Sprite[] Sprites = new Sprite[0];
    int index;

    public int Index
    {
        get { return index; }
        set
        {
            index = value;
            UISprite sprite = GetComponent<UISprite>() ?? gameObject.AddComponent<UISprite>();
            sprite.spriteName = value >= 0 && value < Sprites.Length ? Sprites[value].name : null;
        }
    }
}

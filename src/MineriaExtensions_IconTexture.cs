/// <summary>
/// Names of the icon textures.
/// </summary>
public static class MineriaExtensions_IconTexture
{
    public const string Pattern_Texture_用具圖示170x = "Icon/Tool170";
    public const string Pattern_Texture_物件圖示170x = "Icon/Object170";
}

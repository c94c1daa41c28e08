/// <summary>
/// What an ItemDetailControl shows: its main (gzf) and content (gze) prefabs, the keys of its bottom
/// (gzg) and top (gzh) texts and of the message a click shows (gzi).
/// </summary>
public sealed class acx
{
    public string gze;
    public string gzf;
    public string gzg;
    public string gzh;
    public string gzi;
}

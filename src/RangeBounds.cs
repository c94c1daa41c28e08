/// <summary>
/// Serialized pair of minimum and maximum integers in columns A and B.
/// </summary>
public sealed class RangeBounds
{
	//data
	[Column("A")]
	public int Minimum;
	[Column("B")]
	public int Maximum;

	//constructor
	public RangeBounds()
	{
	}
}

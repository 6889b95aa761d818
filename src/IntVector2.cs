/// <summary>
/// A mutable pair of integer coordinates; the parameterless constructor leaves both at zero.
/// </summary>
public class IntVector2
{
	public int x;
	public int y;

	public IntVector2()
	{
	}

	public IntVector2(int _x, int _y)
	{
		x = _x;
		y = _y;
	}
}

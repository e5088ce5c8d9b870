/// <summary>
/// Five directions, with None at 0 as the default value.
/// </summary>
public enum Direction
{
	None,
	Left,
	Right,
	Up,
	Down
}

/*
 * Six movement directions: vertical, horizontal and depth pairs.
 */
namespace Common
{
	public enum Direction
	{
		Up,
		Down,
		Left,
		Right,
		Back,
		Forth
	}
}

/*
 * One cell of a level file: a bubble of the graph, or an entry of the groups (the animals of a
 * SAVE level and Morgana's shields in a HIT level, told apart by type and behaviour as in
 * Const.BUBBLE_TYPE_* / BUBBLE_BEHAVIOR_*). x is the column (0 to 10, 0 to 9 on odd rows, which sit
 * half a bubble to the right) and y the row, 0 at the top.
 */
public class BubbleData
{
	public int x;

	public int y;

	// Const.BUBBLE_TYPE_*: 1 normal, 8 random colour, 9 cloudy, 6 black, 15 electric, 10 spiral,
	// 3 dummy, 4 ghost, 17 sleepy, 18 plus3, 19 monster, 21 gear, 26 bomb, 14 frobble, 23 dragon.
	public int type;

	// Palette index, shifted by the game's random colour offset modulo MapData.randomColors.
	public int color;

	// -1 unless the file gives one: BubbleBoard.getMatchColor reads type 1 with behaviour 0 as a
	// frog and type 2 with behaviour 0 or 1 as a bird or Morgana.
	public int behaviour = -1;

	// The first one counts: 1 bat, 2 chameleon, 3 ice, 4 carnivorous root, 5 carnivorous leaf.
	public int[] modifiers = new int[0];

	// Shots left before a bomb (type 26) goes off.
	public int bombTimer;
}

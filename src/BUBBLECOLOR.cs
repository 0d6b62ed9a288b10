/*
 * Bubble colours with the numbers of Const.BUBBLE_*; NULL is the colour of Morgana's hook
 * bubbles (Const.BUBBLE_MORGANA), which no ball can match.
 */
public enum BUBBLECOLOR
{
    NULL = Const.BUBBLE_MORGANA,
    BLUE = Const.BUBBLE_BLUE,
    RED = Const.BUBBLE_RED,
    YELLOW = Const.BUBBLE_YELLOW,
    GREEN = Const.BUBBLE_GREEN,
    ORANGE = Const.BUBBLE_MAGENTA
}

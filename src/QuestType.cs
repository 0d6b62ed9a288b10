/*
 * State of one quest slot: a quest in progress, one waiting for the next quest, or none.
 */
public enum QuestType
{
    Normal,
    Waiting,
    Empty
}

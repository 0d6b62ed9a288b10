/*
 * The map features that have a tutorial: MapTutorialController opens the locked and unlocked
 * tutorial popups for one of them.
 */
public enum MapTutorialType
{
    Potion,
    Quest
}

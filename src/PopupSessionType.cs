/*
 * The popups the level map may open by itself once a session; None while no such popup is open.
 */
public enum PopupSessionType
{
    None,
    Quest,
    Potion,
    DailyGift,
    LuckyWheel
}

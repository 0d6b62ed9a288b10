/*
 * Names used by the quit-level popup, pointing at the values Const and the remote config already
 * hold.
 */
public class Constant
{
    public const string strLose = "lose";
    public const string strLevelShowFullscreen = Const.RM_LEVEL_SHOW_FULLSCREEN;
    public const string strLevelShowFullscreenDefault = Const.RM_LEVEL_SHOW_FULLSCREEN_DEFAULT;
    public const string strNull = "-1";
    public const string strLastLevelPlay = "last_level_play";

    /// <summary>
    /// The index StateController.DoAction takes; 2 goes to the home (map) scene.
    /// </summary>
    public enum ACTION_ID
    {
        HOME_ACTION_ID = 2
    }
}

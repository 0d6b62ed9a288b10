/*
 * The remote-config key and default that say at which levels the full-screen ad shows.
 */
public class AdsConstant
{
    public const string LEVEL_SHOW_FULLSCREEN = Const.RM_LEVEL_SHOW_FULLSCREEN;
    public const string LEVEL_SHOW_FULLSCREEN_VALUE = Const.RM_LEVEL_SHOW_FULLSCREEN_DEFAULT;
}

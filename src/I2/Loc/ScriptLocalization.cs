/*
 * Exposes static shortcuts that fetch a term's translation from LocalizationManager, defaulting to
 * no right-to-left fixing and a maximum line length of 0.
 */
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get( string Term )						{  return Get (Term, false, 0); }
		public static string Get( string Term, bool FixForRTL )		{  return Get (Term, FixForRTL, 0); }
		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL )
		{
			return LocalizationManager.GetTermTranslation( Term, FixForRTL, maxLineLengthForRTL );
		}
	}
}

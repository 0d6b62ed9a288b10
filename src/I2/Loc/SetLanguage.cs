/*
 * Switches the current language to the one named on this component when it is clicked, but only if
 * LocalizationManager reports that it has that language.
 */
using UnityEngine;

namespace I2.Loc
{	
	[AddComponentMenu("I2/Localization/SetLanguage")]
	public class SetLanguage : MonoBehaviour
	{
		public string _Language;
			
		void OnClick( )
		{
			ApplyLanguage ();
		}
		
		public void ApplyLanguage()
		{
			if (LocalizationManager.HasLanguage (_Language, true, true))
				LocalizationManager.CurrentLanguage = _Language;
		}
	}
}

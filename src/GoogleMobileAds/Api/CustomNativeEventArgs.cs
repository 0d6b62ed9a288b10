/*
 * Event data that carries a custom native template ad to handlers.
 */
using System;

namespace GoogleMobileAds.Api
{
	public class CustomNativeEventArgs: EventArgs
	{
		public CustomNativeEventArgs (){}

		public CustomNativeTemplateAd nativeAd { get; set; }
	}
}

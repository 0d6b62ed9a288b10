/*
 * Event data that carries the message explaining a failed ad load.
 */
using System;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public AdFailedToLoadEventArgs ()
		{
		}

		public string Message { get; set; }
	}
}

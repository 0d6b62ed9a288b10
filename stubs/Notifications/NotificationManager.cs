// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications): only NotificationManager.Cancel, which
// the game calls; each cancelled id is recorded (StubCancelled) and logged. (UnityEngine.iOS is imported by
// NotificationController only under UNITY_IOS, so nothing of it is needed here.)
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		/// <summary>The ids cancelled so far, in order.</summary>
		public static readonly List<int> StubCancelled = new List<int>();

		static NotificationManager()
		{
			StubEngine.Resetting += () => StubCancelled.Clear();
		}

		public static void Cancel(int id)
		{
			StubCancelled.Add(id);
			Debug.Log("[notifications] cancel " + id);
		}
	}
}

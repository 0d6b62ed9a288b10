// Stand-in for Firebase Analytics (Firebase.Analytics): only the members the game calls; each event, user property
// and screen is written to the log as one line: "[analytics] name key=value ...".
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		internal readonly string Name;
		internal readonly string Value;

		public Parameter(string parameterName, string parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}
	}

	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			LogEvent(name, new Parameter(parameterName, parameterValue));
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			StringBuilder line = new StringBuilder("[analytics] ").Append(name);
			foreach (Parameter parameter in parameters)
				line.Append(' ').Append(parameter.Name).Append('=').Append(parameter.Value);
			Debug.Log(line.ToString());
		}

		public static void SetUserProperty(string name, string property)
		{
			Debug.Log("[analytics] user_property " + name + "=" + property);
		}

		public static void SetCurrentScreen(string screenName, string screenClass)
		{
			Debug.Log("[analytics] screen_view screen_name=" + screenName + " screen_class=" + screenClass);
		}
	}
}

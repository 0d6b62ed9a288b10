// Stand-in for Firebase (Firebase.FirebaseApp, DependencyStatus) and Firebase.Unity.Editor: only the members the game
// calls; there is nothing to install here, so the dependencies are always available.
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableOther
	}

	public sealed class FirebaseApp
	{
		private static readonly FirebaseApp defaultInstance = new FirebaseApp();

		public static FirebaseApp DefaultInstance
		{
			get { return defaultInstance; }
		}

		public static DependencyStatus CheckDependencies()
		{
			return DependencyStatus.Available;
		}

		public static Task<DependencyStatus> FixDependenciesAsync()
		{
			return Task.FromResult(CheckDependencies());
		}
	}
}

namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		/// <summary>The database here is in memory (Firebase.Database), so the address is not used.</summary>
		public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl)
		{
		}
	}
}

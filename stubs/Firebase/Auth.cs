// Stand-in for Firebase Authentication (Firebase.Auth): anonymous sign-in only, giving a local user id that is made
// once and kept in a file in Application.persistentDataPath, so it stays the same across runs.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
	public sealed class FirebaseUser
	{
		internal FirebaseUser(string userId)
		{
			UserId = userId;
			DisplayName = string.Empty;
		}

		public string UserId { get; private set; }

		/// <summary>An anonymous user has no name.</summary>
		public string DisplayName { get; private set; }
	}

	public sealed class FirebaseAuth
	{
		private const string UserFile = "firebase_auth_user.txt";
		private static readonly FirebaseAuth defaultInstance = new FirebaseAuth();

		public static FirebaseAuth DefaultInstance
		{
			get { return defaultInstance; }
		}

		/// <summary>The signed-in user, or null before SignInAnonymouslyAsync has run in this data folder.</summary>
		public FirebaseUser CurrentUser
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, UserFile);
				return File.Exists(path) ? new FirebaseUser(File.ReadAllText(path).Trim()) : null;
			}
		}

		public Task<FirebaseUser> SignInAnonymouslyAsync()
		{
			FirebaseUser user = CurrentUser;
			if (user == null)
			{
				string path = Path.Combine(Application.persistentDataPath, UserFile);
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(path, Guid.NewGuid().ToString("N"));
				user = CurrentUser;
				Debug.Log("[firebase-auth] new anonymous user " + user.UserId);
			}
			return Task.FromResult(user);
		}
	}
}

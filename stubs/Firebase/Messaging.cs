// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): only the members the game calls. A local token is
// handed to each TokenReceived handler on the frame after it subscribes; FirebaseMessaging.StubDeliver (the player's
// `push key=value …` command) raises MessageReceived with a data message, kept until a handler subscribes if none has.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Messaging
{
	/// <summary>The notification part of a message; a message delivered here carries data only, so the game sees null.</summary>
	public sealed class FirebaseNotification
	{
	}

	public sealed class FirebaseMessage
	{
		internal FirebaseMessage(IDictionary<string, string> data)
		{
			Data = data;
		}

		public IDictionary<string, string> Data { get; private set; }

		public FirebaseNotification Notification
		{
			get { return null; }
		}
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		internal MessageReceivedEventArgs(FirebaseMessage message)
		{
			Message = message;
		}

		public FirebaseMessage Message { get; private set; }
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		internal TokenReceivedEventArgs(string token)
		{
			Token = token;
		}

		public string Token { get; private set; }
	}

	public static class FirebaseMessaging
	{
		private static string token;
		private static EventHandler<MessageReceivedEventArgs> messageReceived;
		private static readonly List<EventHandler<TokenReceivedEventArgs>> waitingForToken = new List<EventHandler<TokenReceivedEventArgs>>();
		private static readonly List<FirebaseMessage> undelivered = new List<FirebaseMessage>();
		private static bool nextFrameScheduled;

		static FirebaseMessaging()
		{
			StubEngine.Resetting += () =>
			{
				waitingForToken.Clear();
				undelivered.Clear();
				if (nextFrameScheduled)
					StubEngine.UpdateStep -= NextFrame;
				nextFrameScheduled = false;
				token = null;
			};
		}

		/// <summary>Messages that came while no handler was subscribed go to the first one, on the frame after it subscribes.</summary>
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived
		{
			add
			{
				messageReceived += value;
				if (undelivered.Count > 0)
					ScheduleNextFrame();
			}
			remove
			{
				messageReceived -= value;
			}
		}

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				waitingForToken.Add(value);
				ScheduleNextFrame();
			}
			remove
			{
				waitingForToken.Remove(value);
			}
		}

		/// <summary>Delivers a data message to the MessageReceived handlers (the player's push command).</summary>
		public static void StubDeliver(IDictionary<string, string> data)
		{
			Debug.Log("[messaging] message " + string.Join(" ", data.Select(pair => pair.Key + "=" + pair.Value)));
			FirebaseMessage message = new FirebaseMessage(new Dictionary<string, string>(data));
			if (messageReceived == null)
				undelivered.Add(message);
			else
				messageReceived(null, new MessageReceivedEventArgs(message));
		}

		private static void ScheduleNextFrame()
		{
			if (nextFrameScheduled)
				return;
			nextFrameScheduled = true;
			StubEngine.UpdateStep += NextFrame;
		}

		private static void NextFrame()
		{
			StubEngine.UpdateStep -= NextFrame;
			nextFrameScheduled = false;
			if (waitingForToken.Count > 0)
			{
				if (token == null)
				{
					token = "local-" + Guid.NewGuid().ToString("N");
					Debug.Log("[messaging] token " + token);
				}
				EventHandler<TokenReceivedEventArgs>[] handlers = waitingForToken.ToArray();
				waitingForToken.Clear();
				TokenReceivedEventArgs args = new TokenReceivedEventArgs(token);
				foreach (EventHandler<TokenReceivedEventArgs> handler in handlers)
					handler(null, args);
			}
			while (undelivered.Count > 0 && messageReceived != null)
			{
				FirebaseMessage message = undelivered[0];
				undelivered.RemoveAt(0);
				messageReceived(null, new MessageReceivedEventArgs(message));
			}
		}
	}
}

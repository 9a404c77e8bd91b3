using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GALTETOR.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALTETOR.Tests
{
	/// <summary>Starts the game through the host in a fresh data folder.</summary>
	public static class Play
	{
		/// <summary>What the game logged as errors (exceptions included) since the last Start.</summary>
		public static StringWriter Errors = new StringWriter();

		public static Game Start(Action<string> before = null)
		{
			string dir = Path.Combine(Path.GetTempPath(), "galtetor-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Directory.SetCurrentDirectory(dir);
			Errors = new StringWriter();
			Console.SetError(Errors);
			before?.Invoke(dir);
			var game = new Game(dir);
			game.Start();
			return game;
		}

		/// <summary>
		/// The editor with a project in slot 1 (the sample or a new one), every first-visit help
		/// already seen.
		/// </summary>
		public static Game Editor(bool sample = true)
		{
			var game = Start(dir => {
				foreach (var key in typeof(GALTETOR.Pages.SimpleHelpTypeKey).GetFields())
				{
					GALTETOR.Pages.SimpleHelpManager.SetVisited((string)key.GetValue(null), true);
				}
			});
			game.Tap("_openSlot1Button/_button", sample ? "_sampleButton" : "_newButton");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			return game;
		}

		/// <summary>A restart of the host in the same folder.</summary>
		public static Game Restart(Game game)
		{
			var next = new Game(Directory.GetCurrentDirectory());
			next.Start();
			return next;
		}

		/// <summary>
		/// A server that answers every request with this status and a Keep-Alive header, as many
		/// servers do; its URL.
		/// </summary>
		public static string FailingServer(int status)
		{
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
			free.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			new Thread(() => {
				while (true)
				{
					HttpListenerResponse response = listener.GetContext().Response;
					response.StatusCode = status;
					response.AddHeader("Keep-Alive", "timeout=5, max=100");
					response.Close();
				}
			}) { IsBackground = true }.Start();
			return url;
		}

		public static void Tap(this Game game, params string[] names)
		{
			foreach (string name in names)
			{
				Assert.True(game.Tap(name), "no active object " + name);
			}
		}

		public static string Label(this Game game, string name)
		{
			GameObject go = game.Find(name);
			Assert.NotNull(go);
			return go.GetComponent<UILabel>().text;
		}
	}
}

using System;
using System.IO;
using GALTETOR.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALTETOR.Tests
{
	/// <summary>Starts the game through the host in a fresh data folder.</summary>
	public static class Play
	{
		public static Game Start(Action<string> before = null)
		{
			string dir = Path.Combine(Path.GetTempPath(), "galtetor-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Directory.SetCurrentDirectory(dir);
			before?.Invoke(dir);
			var game = new Game(dir);
			game.Start();
			return game;
		}

		/// <summary>A restart of the host in the same folder.</summary>
		public static Game Restart(Game game)
		{
			var next = new Game(Directory.GetCurrentDirectory());
			next.Start();
			return next;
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

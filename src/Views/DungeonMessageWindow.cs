using System.Collections.Generic;
using UnityEngine;

namespace GALTETOR.Views
{
	/// <summary>
	/// The dungeon's message log: the newest lines, oldest first; older lines scroll away.
	/// </summary>
	public class DungeonMessageWindow : MonoBehaviour
	{
		private const int MaxLines = 4;

		[SerializeField]
		private UILabel _label;

		private readonly List<string> _lines = new List<string>();

		public void AddText(string text)
		{
			_lines.Add(text);
			if (_lines.Count > MaxLines)
			{
				_lines.RemoveAt(0);
			}
			_label.text = string.Join("\n", _lines.ToArray());
		}
	}
}

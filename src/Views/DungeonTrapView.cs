/*
 * Shows a trap as atlas tile 0 until ShowTrap draws the stored TrapNumber; SetPosition uses the
 * same 81-unit grid as items.
 */
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
	public class DungeonTrapView : MonoBehaviour
	{
		[SerializeField]
		private DungeonTrapUvPanel _panel;

		public int TrapNumber;

		public void MakeTrap(int num)
		{
			_panel.MakeTrap(0);
			TrapNumber = num;
		}

		public void SetPosition(Position pos)
		{
			base.transform.localPosition = new Vector3(13f + 81f * pos.x, 12f + 81f * pos.y, -0.05f);
		}

		public void ShowTrap()
		{
			_panel.MakeTrap(TrapNumber);
		}
	}
}

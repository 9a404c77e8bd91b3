/*
 * Places an item on an 81-unit grid and passes the tile number to its panel; cell (2,3) lands at
 * (175, 255, -0.05).
 */
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
	public class DungeonItemView : MonoBehaviour
	{
		[SerializeField]
		private DungeonItemUvPanel _panel;

		public void MakeItem(int num)
		{
			_panel.MakeItem(num);
		}

		public void SetPosition(Position pos)
		{
			base.transform.localPosition = new Vector3(13f + 81f * pos.x, 12f + 81f * pos.y, -0.05f);
		}
	}
}

/*
 * Scrolls and builds a dungeon map made of a field panel and an object panel. ScrollView tweens
 * this object so that a grid cell comes into view. MakeDungeon(FloorModel) snaps to the floor's
 * start before building both panels.
 */
using System.Collections;
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
	public class DungeonMapView : MonoBehaviour
	{
		[SerializeField]
		private FieldUVPanel _uvPanel;

		[SerializeField]
		private ObjectUVPanel _objPanel;

		public bool IsScrolling { get; private set; }

		public void ScrollView(Position position, float duration)
		{
			if (!IsScrolling)
			{
				// Cell (2,1) targets (-204.1, 49); calls made while a scroll runs are ignored, not
				// queued.
				StartCoroutine(Scroll(new Vector2(-42.1f - 81f * position.x, 130f - 81f * position.y), duration));
			}
		}

		private IEnumerator Scroll(Vector3 toPos, float duration)
		{
			IsScrolling = true;
			TweenPosition.Begin(base.gameObject, duration, toPos);
			// IsScrolling clears 0.02 s before the given duration has passed.
			yield return new WaitForSeconds(duration - 0.02f);
			IsScrolling = false;
		}

		public void MakeDungeon(FloorModel floor)
		{
			// Duration 0 snaps the view, but the snap is skipped if a scroll is still running.
			ScrollView(floor.InitialPosition, 0f);
			MakeDungeon(floor.Map, floor.Object, floor.DungeonTheme, floor.Boss);
		}

		public void MakeDungeon(string map, string obj, int theme, bool boss)
		{
			_uvPanel.MakeDungeon(map, theme);
			_objPanel.MakeObject(obj, boss);
		}

		public void UpdateDungeon(string map, string obj, int theme)
		{
			_uvPanel.UpdateDungeon(map, theme);
			_objPanel.UpdateDungeon(obj);
		}

		public Vector2 MapPanelSize()
		{
			return new Vector2(_uvPanel.PanelWidth, _uvPanel.PanelHeight);
		}

		public void SetPanelScale(float scale)
		{
			_uvPanel.transform.localScale = new Vector2(scale, scale);
			_objPanel.transform.localScale = new Vector2(scale, scale);
		}

		public void ShowStairs()
		{
			_objPanel.ShowStairs();
		}
	}
}

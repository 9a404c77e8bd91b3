/*
 * Places a monster sprite on the tile grid, either at once or with a position tween, and exposes
 * OnMoving while a tween runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GALTETOR.Views
{
    public class MonsterView : CharacterView
    {
        public bool OnMoving { get; private set; }

        /// <summary>
        /// Maps tiles to local position at 81 units each: pos (2,3) gives (123.5, 245), with z -0.5
        /// when up, else -2. Requests are ignored while a scroll is running.
        /// </summary>
        public void ScrollView(GALTETOR.DataModels.Position pos, float duration, bool up)
        {
            float zOffset = up ? -0.5f : -2f;
            Vector3 pixel = new Vector3(-38.5f + 81 * pos.x, 2 + 81 * pos.y, zOffset);

            if (OnMoving)
            {
                return;
            }

            StartCoroutine(Scroll(pixel, duration));
        }

        public void SetPositionImmediately(GALTETOR.DataModels.Position pos, bool up)
        {
            float zOffset = up ? -0.5f : -2f;
            Vector3 pixel = new Vector3(-38.5f + 81 * pos.x, 2 + 81 * pos.y, zOffset);

            transform.localPosition = pixel;
        }

        IEnumerator Scroll(Vector3 toPos, float duration)
        {
            OnMoving = true;

            TweenPosition.Begin(this.gameObject, duration, toPos);

            // OnMoving is cleared 0.02 seconds before the tween ends.
            yield return new WaitForSeconds(duration - 0.02f);

            OnMoving = false;
        }
    }
}

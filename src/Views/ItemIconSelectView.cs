/*
 * Lets the user pick an icon from an 8-column, 11-row grid by tapping. SetCursorPosition(int)
 * places the cursor and starts the tap loop; Ok reports CurrentSelectId through onIconSelected,
 * and Close stops the loop and fades the view out.
 */
using UnityEngine;
using System.Collections;
using GALTETOR.DataModels;
using GALTETOR.Views;

namespace GALTETOR.Views
{
    public class ItemIconSelectView : MonoBehaviour
    {
        public delegate void OnIconSelected(int iconId);
        [SerializeField] UIButton _okButton;
        [SerializeField] UIButton _cancelButton;
        [SerializeField] UISprite _cursorSprite;
        int CurrentSelectId;
        public OnIconSelected onIconSelected;

        void Start()
        {
            EventDelegate.Add(_cancelButton.onClick, Cancel);
            EventDelegate.Add(_okButton.onClick, Ok);
        }

        void Ok()
        {
            if (onIconSelected != null)
                onIconSelected(CurrentSelectId);
            Close();
        }

        void Cancel()
        {
            Close();
        }

        void Close()
        {
            StopAllCoroutines();
            TweenAlpha.Begin(gameObject, 0.2f, 0);
        }

        /// <summary>
        /// After a 0.5 second delay, each release of the left mouse button becomes a cell: tapX 150
        /// and tapY 140 give column 2, row 2 and id 18. A tap outside the grid ends the loop, so
        /// later taps are ignored until SetCursorPosition(int) runs again.
        /// </summary>
        IEnumerator AwaitTapIterator()
        {
            yield return new WaitForSeconds(0.5f);
            while (true)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    var vec = Input.mousePosition;
                    var clickPosition = (Vector2)Camera.main.ScreenToWorldPoint(vec);
                    int tapX = (int)(clickPosition.x * 640f + 294f);
                    int tapY = (int)(clickPosition.y * 568f + 318f);
                    int X = tapX / 72;
                    int Y = tapY / 66;
                    // The 0 <= tapX check is needed because integer division truncates toward
                    // zero, so tapX -50 would still give X 0.
                    if (!(0 <= tapX && X < 8) || !(0 <= tapY && Y < 11))
                    {
                        yield break;
                    }
                    SetCursorPosition(X, Y);
                    CurrentSelectId = Y * 8 + X;
                }
                yield return null;
            }
        }

        public void SetCursorPosition(int iconId)
        {
            StartCoroutine(AwaitTapIterator());
            CurrentSelectId = iconId;
            // Inverse of Y*8+X: id 19 gives column 3, row 2.
            int x = iconId % 8;
            int y = iconId / 8;
            SetCursorPosition(x, y);
        }

        void SetCursorPosition(int x, int y)
        {
            _cursorSprite.transform.localPosition = new Vector2((x*66) - 230.8f, (y*66) - 285.1f);
        }
    }
}

/*
 * Lets the user pick a monster id on a 4-column, 6-row grid by tapping, with a cursor marking the
 * choice. OK reports the id through onMonsterSelected, and Cancel closes without reporting. The
 * public SetCursorPosition must be called to place the cursor and to start the tap-watching
 * coroutine, which runs until Close stops all coroutines.
 */
using UnityEngine;
using System.Collections;

namespace GALTETOR.Views
{
    public class MonsterSelectView : MonoBehaviour
    {
        [SerializeField]
        private UIButton _okButton;
        [SerializeField]
        private UIButton _cancelButton;
        [SerializeField]
        private UISprite _cursorSprite;

        private int CurrentSelectId;

        public delegate void OnMonsterSelected(int monster);
        public OnMonsterSelected onMonsterSelected;

        void Start()
        {
            EventDelegate.Add(_cancelButton.onClick, Cancel);
            EventDelegate.Add(_okButton.onClick, Ok);
        }

        void Ok()
        {
            if (onMonsterSelected != null)
            {
                onMonsterSelected(CurrentSelectId);
            }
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
            // Destroyed after 0.3 s, once the 0.2 s fade has finished.
            Destroy(gameObject, 0.3f);
        }

        IEnumerator AwaitTapIterator()
        {
            yield return new WaitForSeconds(0.5f);
            while (true)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    Vector2 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    int tapX = (int)(clickPosition.x * 640 + 235 + 66);
                    int tapY = (int)(clickPosition.y * 568 + 274 + 100);

                    int X = tapX / 150;
                    int Y = tapY / 134;

                    // The signs of tapX and tapY are checked separately because integer division
                    // rounds toward zero, so a tapX of -10 would still give column 0.
                    if (0 <= tapX && X < 4 && 0 <= tapY && Y < 6)
                    {
                        SetCursorPosition(X, Y);
                        // Row Y counts up from the bottom, so the top row, Y = 5, holds ids 1 to
                        // 4. For example, X = 2 and Y = 5 give 0*4 + 2 + 1 = 3.
                        CurrentSelectId = (5-Y)*4 + X + 1;
                    }
                }
                yield return null;
            }
        }

        public void SetCursorPosition(int monsterId)
        {
            StartCoroutine(AwaitTapIterator());
            CurrentSelectId = monsterId;

            //位置の初期化
            int x = (monsterId - 1) % 4;
            // Inverse of the tap formula: id 3 gives x = 2 and y = 5 - 0 = 5.
            int y = 5 - (monsterId - 1) / 4;
            SetCursorPosition(x, y);
        }

        void SetCursorPosition(int x, int y)
        {
            _cursorSprite.transform.localPosition = new Vector2(134 * x - 134 - 68, 134 * y - 134 - 171);
        }

    }
}

/*
 * Shows an arrow, aims this object in one of eight 45-degree directions, tweens the child arrow
 * outward along its local x axis, then hides it again. Shoot returns the coroutine so a caller can
 * wait until the arrow has gone.
 */
using System.Collections;
using GALTETOR.DataModels;
using UnityEngine;

public class ArrowAnimationView : MonoBehaviour
{
    [SerializeField] private UISprite _arrow;

    public Coroutine Shoot(Direction direction, int reached)
    {
        return StartCoroutine(ShootIterator(direction, reached));
    }

    private IEnumerator ShootIterator(Direction direction, int reached)
    {
        _arrow.gameObject.SetActive(true);
        _arrow.transform.localPosition = Vector3.zero;

        // The rotation goes on this object rather than on the arrow, so the arrow's x-only move
        // points the chosen way. Any other value keeps the rotation from the last shot.
        switch (direction)
        {
            case Direction.Right:
                transform.localRotation = Quaternion.Euler(0, 0, 0);
                break;
            case Direction.UpRight:
                transform.localRotation = Quaternion.Euler(0, 0, 45);
                break;
            case Direction.Up:
                transform.localRotation = Quaternion.Euler(0, 0, 90);
                break;
            case Direction.UpLeft:
                transform.localRotation = Quaternion.Euler(0, 0, 135);
                break;
            case Direction.Left:
                transform.localRotation = Quaternion.Euler(0, 0, 180);
                break;
            case Direction.DownLeft:
                transform.localRotation = Quaternion.Euler(0, 0, -135);
                break;
            case Direction.Down:
                transform.localRotation = Quaternion.Euler(0, 0, -90);
                break;
            case Direction.DownRight:
                transform.localRotation = Quaternion.Euler(0, 0, -45);
                break;
        }

        var pos = _arrow.transform.localPosition;
        // Distance and time both scale with reached: 3 moves the arrow to x 246 over 0.18 seconds,
        // and 0 gives no move and no wait.
        TweenPosition.Begin(_arrow.gameObject, 0.06f * reached, new Vector3(82 * reached, pos.y, pos.z));
        yield return new WaitForSeconds(0.06f * reached);
        _arrow.gameObject.SetActive(false);
    }
}

/*
 * Extension methods on MonoBehaviour. They instantiate a prefab as a child and return a component,
 * fade an object out over 0.2 seconds then run callbacks and optionally destroy it, show loading
 * indicators, and gate an advertisement in front of a callback. ShowAdvertisement keeps a counter
 * in PlayerPrefs under "Advertisement".
 */
using Object = UnityEngine.Object;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using GALTETOR.Views;

public static class MonoBehaviourExtensions
{
  /// <summary>
  /// Parents the new instance under target, while the overload below uses the caller's own object.
  /// GetComponent returns null if the prefab has no T.
  /// </summary>
  public static T Create<T>( this MonoBehaviour m, GameObject target, GameObject prefab )
    where T : MonoBehaviour
  {
    return NGUITools.AddChild( target, prefab ).GetComponent<T>();
  }

  public static T Create<T>( this MonoBehaviour m, GameObject prefab )
    where T : MonoBehaviour
  {
    return NGUITools.AddChild(m.gameObject, prefab).GetComponent<T>();
  }

  public static void FadeClose( this MonoBehaviour obj, List<EventDelegate> callback )
  {
    obj.StartCoroutine(CloseIterator(obj, callback));
  }
  public static void FadeClose( this MonoBehaviour obj )
  {
    obj.StartCoroutine(CloseIterator(obj, null));
  }
  public static void FadeCloseDontDestroy( this MonoBehaviour obj, List<EventDelegate> callback )
  {
    obj.StartCoroutine(CloseIterator(obj, callback, false));
  }
  public static void FadeCloseDontDestroy( this MonoBehaviour obj )
  {
    obj.StartCoroutine(CloseIterator(obj, null, false));
  }
  /// <summary>
  /// Callbacks run after the fade and before destruction, so they can still reach the object.
  /// </summary>
  private static IEnumerator CloseIterator( MonoBehaviour obj, List<EventDelegate> callback, bool destroy = true )
  {
    float duration = 0.2f;

    TweenAlpha.Begin(obj.gameObject, duration, 0f);

    yield return new WaitForSeconds(duration);

    if ( callback != null )
    {
      EventDelegate.Execute(callback);
    }

    if ( destroy )
    {
      GameObject.Destroy(obj.gameObject);
    }
  }

  public static Loading LoadingOn( this MonoBehaviour obj )
  {
    return LoadingOn(obj, null);
  }

  public static Loading LoadingOn( this MonoBehaviour obj, string message )
  {
    return Loading.ShowLoading(obj, message);
  }

  public static LoadingMini LoadingOnMini( this MonoBehaviour obj )
  {
    return LoadingMini.ShowLoading(obj);
  }

  public static void ShowAdvertisement( this MonoBehaviour obj, System.Action callback )
  {
    int num = PlayerPrefs.GetInt("Advertisement",0);
    // An ad is shown only when the counter has reached AdvertisementCount, an ad is ready, ads are
    // enabled and the user lacks PurchasePro. With a count of 4, the first four calls raise the
    // counter from 0 to 4 and call back at once, and the fifth shows an ad and resets the counter
    // to 0.
    if (num >= GALTETOR.Pages.TitlePage.Settings.AdvertisementCount && Advertisement.isReady(null) &&
      GALTETOR.Pages.TitlePage.Settings.Advertisement && !GALTETOR.Pages.TitlePage.UserProfile.PurchasePro)
    {
      PlayerPrefs.SetInt("Advertisement", 0);
      ShowOptions options = new ShowOptions { resultCallback = (result) =>
      {
        callback();
      }};

      Advertisement.Show("defaultZone",options);
    } else if (GALTETOR.Pages.TitlePage.Settings.InReview)
    {
      ShowOptions options = new ShowOptions
      {
        resultCallback = (result) =>
        {
          callback();
        }
      };

      Advertisement.Show("defaultZone",options);
    }
    else
    {
      num++;
      PlayerPrefs.SetInt("Advertisement",num);
      callback();
    }
  }
}

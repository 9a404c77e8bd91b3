/*
 * Wraps a native photo picker. BeginSelectPhoto clears Result, sets the cache size and starts the
 * picker writing to a cache PNG, returning a coroutine the caller can yield on. Afterwards Result
 * holds the loaded texture, or stays null on cancel, failure or a picker that did not start. A
 * loading indicator covers the wait, and an alert appears when the picker finished without a
 * usable image.
 */
using System.Collections;

using UnityEngine;

namespace GALTETOR.Views
{
  public class PhotoSelectWrapper
  {
    public Texture2D Result = null;

    public Coroutine BeginSelectPhoto( MonoBehaviour obj )
    {
      Result = null;
      LCPhotoSelector.SetCacheSize(640,-1);
      if ( LCPhotoSelector.Start( DataModels.SaveFunction.ReturnFilePath("/select_photo_cache.png") ) )
      {
        return obj.StartCoroutine(PhotoSelectorCallBack(obj));
      }
      // When the picker does not start, an empty coroutine is returned so callers can still yield
      // on the result.
      return obj.StartCoroutine(NullCoroutine());
    }

    public IEnumerator NullCoroutine()
    {
      yield break;
    }

    private IEnumerator PhotoSelectorCallBack( MonoBehaviour obj )
    {
      var ld = obj.LoadingOn();

      Texture2D tex = null;

      // Polls once a frame until the picker reports that it has finished.
      while ( tex == null )
      {
        if ( LCPhotoSelector.IsFinish() )
        {
          if ( LCPhotoSelector.IsCancel() )
          {
            ld.Close();
            LCPhotoSelector.Release();
            yield break;
          }

          // If the picker finished without creating the cache, tex stays null and the break leads
          // to the failure alert.
          if ( LCPhotoSelector.IsCacheCreated() )
          {
            string path = "file://" + DataModels.SaveFunction.ReturnFilePath("/select_photo_cache.png");
            using ( var www = new WWW(path) )
            {
              yield return www;
              tex = www.texture;
              www.Dispose();
            }
          }
          break;
        }
        yield return null;
      }

      ld.Close();
      LCPhotoSelector.Release();

      // A cancel has already exited above, so only a finished pick with no image gets here.
      if ( tex == null )
      {
        var alPrefab = (GameObject)Resources.Load("Prefabs/UIParts/AlertView");

        DataModels.CommonAlertViewModel.ShowMessageSingle(
          obj.gameObject, alPrefab,null, UILocalize.GetLocalizedString("Image_Picker_Failed" ) );
        yield break;
      }

      Result = tex;
    }
  }
}

/*
 * Handles app launches through a custom URL. On each resume it asks the Android helper for the
 * launch URL host, and for a "dataopen" host it reduces the query to a game id, checks the store
 * settings, fetches the game's info from the creator server and opens a product detail view.
 * Choosing play there shows an advertisement, then fades out and loads the Play scene. Maintenance
 * and failures are reported with single-button alerts.
 */
using System.Collections;
using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Play;
using GALTETOR.Utility;
using UnityEngine;

namespace GALTETOR.Views
{
    public class WatchUrlScheme : MonoBehaviour
    {
        [SerializeField]
        private GameObject _alertView;

        [SerializeField]
        private GameObject _productDetailPrefab;

        [SerializeField]
        private TransitionFadeInOut _fadeInOutScreen;

        public static void Setup(MonoBehaviour obj)
        {
            // Creates the watcher from its Resources prefab; the instance reacts to resume events
            // from then on.
            GameObject prefab = Resources.Load("Prefabs/Other/WatchUrlScheme") as GameObject;
            Instantiate(prefab);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Runs only on resume, when pauseStatus is false, and never on pause.
            if (!pauseStatus)
            {
                this.StartCoroutine(this.GetUrlSchemeAndroid());
            }
        }

        /// <summary>
        /// UrlSchemeの渡すとき呼ばれるメソッド、短いURLを作成する形になったので現状使用されていない
        /// </summary>
        void IOSUrlSchemeCallback(string rpg_id)
        {
        }
        
        IEnumerator GetUrlSchemeAndroid()
        {
            // A null host means there is no URL launch to handle, and nothing is shown.
            string urlHost = CustomUrlSchemeAndroid.GetLaunchedUrlHost();
            
            if (urlHost != null)
            {
                // The loading overlay is shown for 0.1 seconds before the host is examined.
                Loading ld = this.LoadingOn();
                yield return new WaitForSeconds(0.1f);
                ld.Close();
                
                if (urlHost == "dataopen")
                {
                    string query = CustomUrlSchemeAndroid.GetLaunchedUrlQuery();
                    query = query.Replace("://", string.Empty);
                    // Drops the first three characters of the query before the id; a shorter query
                    // gives an empty id.
                    string idStr = query.Length >= 3 ? query.Substring(3) : string.Empty;
                    
                    int value = 0;
                    if (int.TryParse(idStr, out value))
                    {
                        this.StartCoroutine(this.GetIdFromString(idStr));
                    }
                    else
                    {
                        this.StartCoroutine(this.GetIdFromString(idStr));
                    }
                }
            }
        }

        IEnumerator GetIdFromString(string idString)
        { 
			// The settings request gates everything: a network error or CreatorWebEnabled being
			// false shows the maintenance alert and stops before the id is used.
			WWW www = StoreAPIs.Settings();
			yield return www;
			bool creatorWebEnabled = false;
			if (www.error == null)
			{
				SettingsResponse res = JsonFx.Json.JsonReader.Deserialize<SettingsResponse>(www.text.Trim());
				creatorWebEnabled = res.CreatorWebEnabled;
			}			
			if (www.error != null || !creatorWebEnabled)
			{
				CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView, null, UILocalize.GetLocalizedString("Creator_Web_Maintenance"));
				yield break;
			}
			
			int? id = null;
            try
            {
                // int.Parse throws FormatException for text such as "abc" or an empty id, and
                // OverflowException beyond int range; both leave id null and lead to the failure
                // alert.
                id = int.Parse(idString); 
            }
            catch (System.InvalidCastException)
            {
                id = null;
            }
            catch (System.OverflowException)
            {
                id = null;
            }
            catch (System.FormatException)
            {
                id = null;
            }
            
            if (id != null)
            {
                // No detail view opens while a game is being played; the user gets an alert
                // instead.
                if (GALTETOR.Play.PlayManager.IsPlaying)
                {
                    CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView, null, UILocalize.GetLocalizedString("Url_Scheme_Playing"));
                }
                else
                {
                    this.StartCoroutine(this.GetInfo((int)id));
                }
            }
            else
            {
                CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView, null, UILocalize.GetLocalizedString("Creator_Web_Url_Scheme_Fail"));
				yield break;            
			}
			
		}

        /// <summary>
        /// Creatorサーバーからゲームの情報を貰うメソッド
        /// </summary>
        IEnumerator GetInfo(int rpg_id)
        {            
            WWW www = CreatorWebAPIs.Info(rpg_id);

			// The request is already running when the overlay appears, and the overlay closes as
			// soon as the response arrives, whatever its result.
			Loading ld = this.LoadingOn();
            yield return www;
			ld.Close();
			
            if (www.error == null)
            {
                GetInfoResponse info = JsonFx.Json.JsonReader.Deserialize<GetInfoResponse>(www.text);

                // 受け取るゲームの情報がなかったらエラーを表示
                if (info == null)
                {
                    CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView, null, UILocalize.GetLocalizedString("Creator_Web_Unknown_Game"));
                    yield break;
                }

                // RpgId is taken from the URL id, not from the response.
                ProductDetailModel m = new ProductDetailModel()
                {
                    GameTitle = info.title,
                    Author = info.author,
                    Date = info.date,
                    Desctiption = info.description,
                    Star = info.star,
                    AccessCode = info.access_code,
                    RpgId = rpg_id
                };

                // Yielding the view, which is not a yield instruction, makes the coroutine wait
                // one frame before SetData.
                ProductDetailView pdv = this.Create<ProductDetailView>(_productDetailPrefab);
                yield return pdv;

                pdv.SetData(m);

                // Play starts only once the advertisement callback fires, and then PlayGame fades
                // the screen and switches scenes.
                pdv.onPlayGame += () =>
                {
                    this.ShowAdvertisement(() =>
                    {
                        this.StartCoroutine(this.PlayGame());
                    });
                };
            }
        }

        IEnumerator PlayGame()
        {
            // Short pauses come before and after the fade, and the scene loads only after the
            // fade-out coroutine finishes.
            yield return new WaitForSeconds(0.2f);

            yield return _fadeInOutScreen.FadeOutScreen();
            yield return new WaitForSeconds(0.15f);

            Application.LoadLevel("Play");
        }
    }
}

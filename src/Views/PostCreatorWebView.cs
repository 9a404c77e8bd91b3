/*
 * Collects a title, description, author and up to three screenshots for a project, and uploads
 * them as a PostRequest. The caller sets PostProject, which fills the title, stores the encrypted
 * project JSON and picks the first screenshot. Start then keeps _request in step with the inputs
 * and the screenshot buttons through their callbacks. PostConfirm checks tickets and inputs, asks
 * for confirmation, sends the request and reacts to the HTTP status; it spends one ticket only on
 * 200.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Collections;
using GALTETOR.API;
using GALTETOR.Pages;
using GALTETOR.DataModels;

namespace GALTETOR.Views
{
    /// <summary>
    /// クリエイター投稿設定ビューのクラス
    /// </summary>
    public class PostCreatorWebView : MonoBehaviour
    {
        /// <summary>
        /// 投稿設定インプット1
        /// </summary>
        [SerializeField]
        UIInput _titleInput;

        /// <summary>
        /// 投稿設定インプット2
        /// </summary>
        [SerializeField]
        UIInput _descriptionInput;

        /// <summary>
        /// 投稿設定インプット3
        /// </summary>
        [SerializeField]
        UIInput _authorInput;

        /// <summary>
        /// 投稿設定チケットラベル
        /// </summary>
        [SerializeField]
        UILabel _ticketLabel;

        /// <summary>
        /// スクリーンショットボタン1
        /// </summary>
        [SerializeField]
        SetScreenshotButton _ssButton1;

        /// <summary>
        /// スクリーンショットボタン2
        /// </summary>
        [SerializeField]
        SetScreenshotButton _ssButton2;

        /// <summary>
        /// スクリーンショットボタン3
        /// </summary>
        [SerializeField]
        SetScreenshotButton _ssButton3;

        /// <summary>
        /// 投稿設定ボタン
        /// </summary>
        [SerializeField]
        UIButton _postButton;

        /// <summary>
        /// 投稿設定終了ボタン
        /// </summary>
        [SerializeField]
        UIButton _closeButton;

        /// <summary>
        /// アラートオブジェクト

        /// </summary>
        [SerializeField]
        GameObject _alertView;

        /// <summary>
        /// スクリーンショットデータなど
        /// Web投稿に際して
        /// </summary>
        private PostRequest _request = new PostRequest();

        /// <summary>
        /// プロジェクトデータ
        /// / GALTETOR.DataModels.ProjectDataJsonをセットする
        /// </summary>
        public ProjectDataJson PostProject
        {
            set
            {
                // The title goes into both the request and the input, so the request holds it even
                // if the input is never edited.
                _request.Title = value.ProjectName;
                _titleInput.value = value.ProjectName;

                // The whole project is serialized with JsonFx and encrypted, and that string is
                // sent as Binary. Both play paths run DecryptString on it before parsing.
                var s = JsonWriter.Serialize(value);
                s = CryptedFunction.EncryptString(s);
                _request.Binary = s;

                // スクリーンショットのサムネイル1をセット
                if (value.System.CustomTitleImageBase64 != null)
                {
                    // A custom title image, already Base64 text, is used unchanged as screenshot
                    // 1.
                    _request.ScreenShot1 = value.System.CustomTitleImageBase64;

                }
                else {
                  // Otherwise the title background is loaded from Resources by name, so a
                  // TitleBackground of "Hall" loads Textures/Hall. Its PNG bytes are then
                  // Base64-encoded.
                  var tex = Resources.Load(string.Format("Textures/{0}", value.System.TitleBackground)) as Texture2D;
                    _request.ScreenShot1 = Convert.ToBase64String(tex.EncodeToPNG());
                }
                _ssButton1.SetTexture(_request.ScreenShot1);
            }
        }

        /// <summary>
        /// UI系のセットアップ
        /// </summary>
        private void StoreCallback()
        {
            // Runs after a purchase from any screenshot button and after store induction, so the
            // ticket label and the remove buttons follow the profile's current PostTicket and
            // PurchasePro.
            _ticketLabel.text = TitlePage.UserProfile.PostTicket.ToString();
            _ssButton1.SetRemoveButtonState(TitlePage.UserProfile.PurchasePro);
            _ssButton2.SetRemoveButtonState(TitlePage.UserProfile.PurchasePro);
            _ssButton3.SetRemoveButtonState(TitlePage.UserProfile.PurchasePro);
        }


        void Start()
        {
            // タイトル入力イベント設定
            EventDelegate.Add(_titleInput.onChange, () =>
            {
                // These callbacks copy every edit into _request, which is what PostConfirm sends.
                // The checks there read the inputs themselves, so the two must stay in step.
                _request.Title = _titleInput.value;
            });

            // 説明入力イベント設定
            EventDelegate.Add(_descriptionInput.onChange, () =>
            {
                _request.Description = _descriptionInput.value;
            });

            // 作者名入力イベント設定
            EventDelegate.Add(_authorInput.onChange, () =>
            {
                _request.Author = _authorInput.value;
            });

            // 終了ボタン押下時イベント
            EventDelegate.Add(_closeButton.onClick, () =>
            {
                StartCoroutine(CloseConfirm());
            });

            // 投稿ボタン押下時イベント
            EventDelegate.Add(_postButton.onClick, () =>
            {
                StartCoroutine(PostConfirm());
            });

            // スクリーンショットボタン1 押下時イベント（テクスチャセット、テクスチャ削除、選択）
            this._ssButton1.onScreenshotSelected = (string s) =>
            {
                // Each chosen screenshot arrives as a string and goes into the matching request
                // slot.
                _request.ScreenShot1 = s;
            };

            // スクリーンショットボタン2 押下時イベント（テクスチャセット、テクスチャ削除、選択）
            this._ssButton2.onScreenshotSelected = (string s) =>
            {
                _request.ScreenShot2 = s;
            };

            // スクリーンショットボタン3 押下時イベント（テクスチャセット、テクスチャ削除、選択）
            this._ssButton3.onScreenshotSelected = (string s) =>
            {
                _request.ScreenShot3 = s;
            };

            // スクリーンショットボタン1 押下時イベント（アイテム購入）
            this._ssButton1.onPurchased = () =>
            {
                StoreCallback();
            };

            // スクリーンショットボタン2 押下時イベント（アイテム購入）
            this._ssButton2.onPurchased = () =>
            {
                StoreCallback();
            };

            // スクリーンショットボタン3 押下時イベント（アイテム購入）
            this._ssButton3.onPurchased = () =>
            {
                StoreCallback();
            };

            // スクリーンショットボタン1 押下時イベント（消去し次を表示）
            this._ssButton1.onRemove = () =>
            {
                // Removing a slot shifts the later screenshots down so the filled slots stay
                // packed from slot 1, and RemoveTexture clears the slot that was vacated. With A,
                // B and C set, removing slot 1 leaves B in 1 and C in 2, and 3 empty. With only A
                // and B, it leaves B in 1 and 2 empty. With only A, it just empties slot 1.
                _request.ScreenShot1 = string.Empty;
                if (!string.IsNullOrEmpty(_request.ScreenShot2))
                {
                    _request.ScreenShot1 = _request.ScreenShot2;
                    _request.ScreenShot2 = string.Empty;
                    _ssButton1.SetTexture(_request.ScreenShot1);
                    _ssButton2.RemoveTexture();
                    if (!string.IsNullOrEmpty(_request.ScreenShot3))
                    {
                        _request.ScreenShot2 = _request.ScreenShot3;
                        _request.ScreenShot3 = string.Empty;
                        _ssButton2.SetTexture(_request.ScreenShot2);
                        _ssButton3.RemoveTexture();
                    }
                }
            };

            // スクリーンショットボタン2 押下時イベント（消去し次を表示）
            this._ssButton2.onRemove = () =>
            {
                // With B and C set, removing slot 2 moves C into 2 and clears 3.
                _request.ScreenShot2 = string.Empty;
                if (!string.IsNullOrEmpty(_request.ScreenShot3))
                {
                    _request.ScreenShot2 = _request.ScreenShot3;
                    _request.ScreenShot3 = string.Empty;
                    _ssButton2.SetTexture(_request.ScreenShot2);
                    _ssButton3.RemoveTexture();
                }
            };

            // スクリーンショットボタン3 押下時イベント（消去）
            this._ssButton3.onRemove = () =>
            {
                // No slot follows slot 3, so it is only cleared.
                _request.ScreenShot3 = string.Empty;
            };

            // チケット数表示
            _ticketLabel.text = TitlePage.UserProfile.PostTicket.ToString();

            // シンプルヘルプ表示
            SimpleHelpManager.PlaySimpleHelp(this, SimpleHelpTypeKey.PostProduct);
        }

        /// <summary>
        /// プロジェクトデータの投稿
        /// </summary>
        /// <returns></returns>
        IEnumerator PostConfirm()
        {
            const bool RET_OK = true;

            // チケット残高なし
            if (TitlePage.UserProfile.PostTicket == 0)
            {
                // With exactly zero tickets the user is sent to the store with forced induction,
                // and StoreCallback is passed so the label and remove buttons can refresh; nothing
                // is posted in this run.
                var purchase = InduceStore.InductionToStore(this, UILocalize.GetLocalizedString("Lack_Of_Ticket_Number"), forceInductionToStore: true,
                    callback: () => StoreCallback());
                yield break;
            }

            // タイトルが未入力
            if (_titleInput.value.Length < 1)
            {
                // The checks stop at the first failure, each showing one alert that is not
                // awaited. They run in this order: tickets, title, description, author, screenshot
                // 1. Only an empty title is refused; a single space passes.
                var al = CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                    null, UILocalize.GetLocalizedString("Post_Web_Title_Invalid"));
                yield break;
            }

            // 説明文が6文字以下か1001文字以上
            if (7 > _descriptionInput.value.Length || _descriptionInput.value.Length > 1000)
            {
                // The description must be 7 to 1000 characters long. Lengths of 6 and 1001 are
                // refused, while 7 and 1000 pass.
                var al = CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                    null, UILocalize.GetLocalizedString("Post_Web_Description_Invalid"));
                yield break;
            }

            // 作者名が未入力
            if (_authorInput.value.Length < 1)
            {
                var al = CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                    null, UILocalize.GetLocalizedString("Post_Web_Author_Invalid"));
                yield break;
            }

            // スクリーンショットのサムネイルが未設定を弾く
            if (string.IsNullOrEmpty(_request.ScreenShot1))
            {
                // Slot 1 must hold an image; slots 2 and 3 may be empty.
                var al = CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                    null, UILocalize.GetLocalizedString("Post_Screenshot_Null"));
                yield break;
            }

            // 確認ダイアログを表示
            var alr = CommonAlertViewModel.ShowMessageDouble(this.gameObject, _alertView,
                null, UILocalize.GetLocalizedString("Post_Web_Post_Notice"));
            yield return alr.AwaitResponse();
            if (alr.Response == RET_OK)
            {
                var ld = this.LoadingOn();
                // After the loader opens, 0.2 seconds pass before the Register request is created.
                yield return new WaitForSeconds(0.2f);
                var post = CreatorWebAPIs.Register(_request);
                // The status is read afterwards from the static PostHelper.HttpStatusCode, not
                // from post.
                yield return PostHelper.PostProgress(this, post, ld);
                ld.Close();

                // Status codes are examined only when post.error is null; otherwise the coroutine
                // ends with no further alert.
                if (post.error == null)
                {
                    // 200以外は失敗扱い
                    if (PostHelper.HttpStatusCode == 200)
                    {
                        // チケットの減算（１枚）
                        TitlePage.UserProfile.PostTicket--;
                        // The ticket is decremented and applied only on 200, before the done
                        // alert. Close runs once that alert is dismissed.
                        TitlePage.UserProfile.Apply();

                        yield return CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                            null, UILocalize.GetLocalizedString("Post_Done")).AwaitResponse();
                        Close();
                    }
                    else if (PostHelper.HttpStatusCode == 503)
                    {
                        // A 503 shows the same-title message, 403 the banned-user message and 500
                        // the server-error message; any other code shows the unknown-error one.
                        // None of these spend a ticket or close the view.
                        CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                            null, UILocalize.GetLocalizedString("Post_Same_Title"));
                    }
                    else if (PostHelper.HttpStatusCode == 403)
                    {
                        CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                            null, UILocalize.GetLocalizedString("Post_Ban_User"));
                    }
                    else if (PostHelper.HttpStatusCode == 500)
                    {
                        CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                            null, UILocalize.GetLocalizedString("Post_Server_Error"));
                    }
                    else
                    {
                        CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView,
                            null, UILocalize.GetLocalizedString("Post_Unknown_Error"));
                    }
                }
            }
        }

        /// <summary>
        /// 閉じるボタンのポップアップ表示
        /// </summary>
        private IEnumerator CloseConfirm ()
        {
            const bool RET_OK = true;

            // 確認ダイアログを表示
            var al = CommonAlertViewModel.ShowMessageDouble(this.gameObject, _alertView,
                null, UILocalize.GetLocalizedString("Post_Web_Close_Confirm"));
            yield return al.AwaitResponse();
            // Only the affirmative answer closes the view; any other answer keeps the inputs and
            // _request as they are.
            if (al.Response == RET_OK)
            {
                Close();
            }
        }

        /// <summary>
        /// クローズ
        /// </summary>
        private void Close()
        {
            this.FadeClose();
        }
    }
}

/*
 * Drives the play scene through the title, an optional opening, the town loop, the ending and the
 * hand-off to the Dungeon scene. Start wires the title buttons and loads ProjectData. NewGame or
 * LoadGame builds PlayingData, and both go through StartGame into MainLoop. The static fields are
 * read by the other play classes, and the ProjectData and PlayingData objects survive scene loads,
 * so a non-null PlayingData in Start means the player came back from a dungeon.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALTETOR.DataModels;
using GALTETOR.Views;
using UnityEngine;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;

namespace GALTETOR.Play
{
    /// <summary>
    /// ゲームプレイシーンのマネージャクラス。
    /// </summary>
	public class PlayManager : MonoBehaviour
	{
		[SerializeField]
		Title _title;
		[SerializeField]
		Opening _opening;
        [SerializeField]
        Ending _ending;
		[SerializeField]
		Town _town;
		[SerializeField]
		TransitionFadeInOut _fadeInOutScreen;
        [SerializeField]
        GameObject _alertView;

        /// <summary>
        /// Shared state for the current run. NewGame or LoadGame sets it, and the shop, the storage
        /// and the dungeon buttons read it directly.
        /// </summary>
        public static PlayingData PlayingData;
        public static ProjectData ProjectData;
        public static bool IsPlaying;

        void Start () 
        {
            // UIイベント登録
			EventDelegate.Add (_title.onNewGame, () => StartCoroutine (NewGame ()));
            EventDelegate.Add(_title.onLoadGame, () => StartCoroutine(LoadGame()));
			EventDelegate.Add (_title.onClose, () => StartCoroutine (Close ()));

            // ドキュメントから構築されたプロジェクトデータオブジェクトをロードする
            // ※Buildでは描画スレッドが保留になるため別シーンが必要
		    if (GameObject.Find("ProjectData") == null)
		    {
                var g = new GameObject("ProjectData");
                var project = g.AddComponent<ProjectData>();
                project.SetFromJson(Views.MainMenuView.SaveData.DataToJson());
                DontDestroyOnLoad(project);
		    }

            ProjectData = GameObject.Find("ProjectData").GetComponent<ProjectData>();

            IsPlaying = true;
            _title.SetTitle(ProjectData.ProjectName);
            if (ProjectData.System.CustomTitleImageBase64 != null)
            {
                _title.SetBackgroundCustom(ProjectData.System.CustomTitleImageBase64);
            }
            else
            {
                _title.SetBackground(ProjectData.System.TitleBackground);
            }
            if (PlayingData != null)
            {
                // ダンジョンから復帰してきた場合
                StartCoroutine(MainLoop());
                return;
            }
            PlayTitleBgm();
        }

        void PlayTitleBgm()
        {
            AudioManager.Instance.PlayBGM(ProjectData.System.Bgm_Title);
        }

		IEnumerator NewGame ()
		{
			// If a PlayingData object already exists it is reused, and its player, inventory,
			// storage and clear info are overwritten below.
			if (GameObject.Find ("PlayingData") == null) 
			{
				var g = new GameObject ("PlayingData");
				PlayingData = g.AddComponent<PlayingData> ();
				DontDestroyOnLoad (PlayingData);
			} 

            // PlayingData初期化処理
            PlayingData.PlayerModel = new PlayerModel(ProjectData.Character);
            PlayingData.PlayerModel.ExpGrowthCurve = ExpGrowthCurve.DefaultCurve();
            PlayingData.Inventory = new List<InventoryItemModel>();
            PlayingData.Storage = new List<InventoryItemModel>();

            PlayingData.DungeonClearInfo = new List<DungeonClearInfo>();
            // Adds one clear-info entry per project dungeon, each holding one empty event-flag
            // list per floor; a dungeon with 3 floors gets three empty lists.
            foreach (var d in ProjectData.Dungeon)
            {
                var clearInfo = new DungeonClearInfo{UniqueId = d.UniqueId};
                var digestedEventFlag = new List<List<System.Guid>>();
                for (int i = 0; i < d.DungeonFloors.Count; i++)
                {
                    digestedEventFlag.Add(new List<System.Guid>());
                }
                clearInfo.DigestedEventFlag = digestedEventFlag;

                PlayingData.DungeonClearInfo.Add(clearInfo);

            }

			yield return StartCoroutine (StartGame (isNew: true));
		}

        IEnumerator LoadGame()
        {
            // Loading happens only when no PlayingData object exists. Saves are keyed by the
            // project's CreateDate, and a null result shows the load error and stays on the title.
            if (GameObject.Find("PlayingData") == null)
            {
                var load = SaveFunction.LoadPlayData(ProjectData.CreateDate);
                if (load != null)
                {
                    var g = new GameObject("PlayingData");
                    PlayingData = g.AddComponent<PlayingData>();
                    DontDestroyOnLoad(PlayingData);
                    PlayingData.SetFromJson(load);
                }
                else
                {
                    CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Play_Load_Error"));
                    yield break;
                }
            }
            yield return StartCoroutine(StartGame(isNew: false));
        }

		IEnumerator StartGame (bool isNew)
		{
            AudioManager.Instance.FadeOutBGM();
			yield return _fadeInOutScreen.FadeOutScreen ();
			TweenAlpha.Begin (_title.gameObject, 0.3f, 0);
			yield return new WaitForSeconds (0.6f);

			// The opening plays only for a new game and only when the project defines at least one
			// opening event; loaded games go straight to MainLoop.
			if (ProjectData.Scene.Opening.OpeningEvents.Count > 0 && isNew) {
				_opening.gameObject.SetActive (true);
				yield return _fadeInOutScreen.FadeInScreen ();
				yield return _opening.OpeningProcess (ProjectData.Scene.Opening.OpeningEvents);
				yield return _fadeInOutScreen.FadeOutScreen ();
				_opening.gameObject.SetActive (false);
			}

            yield return StartCoroutine(MainLoop());
        }

        IEnumerator Close()
        {
            // フェードアウト
            yield return _fadeInOutScreen.FadeOutScreen ();
            // CloseAfterAd is passed on as the continuation, so the scene change happens only when
            // it is invoked.
            this.ShowAdvertisement(CloseAfterAd);
        }

        private void CloseAfterAd()
        {
            // ゲーム終了
            if (ProjectData.DownloadedPlay)
            {
                Application.LoadLevel("Title");
            }
            else
            {
                Application.LoadLevel("MainMenu");
            }
        }

		IEnumerator MainLoop ()
		{
		    // Cleared on each pass so that a leftover value cannot send the player straight back
		    // into a dungeon.
		    PlayingData.EntryDungeonModel = null;

            // エンディングを見るか
            if (PlayingData.DungeonClearInfo.All(x => x.IsClear) && !PlayingData.AlreadySeenEnding)
            {
                _ending.gameObject.SetActive(true);
                yield return _fadeInOutScreen.FadeInScreen();
                yield return _ending.EndingProcess(ProjectData.Scene.Ending.EndingEvents);
                yield return _fadeInOutScreen.FadeOutScreen();
                _ending.gameObject.SetActive(false);

                PlayingData.AlreadySeenEnding = true;
            }


            // ダンジョンから復帰してきた場合
            if (PlayingData.DungeonRestoreInfo != null)
            {
                StartCoroutine(GoDungeonIterator());
                yield break;
            }

			// 町メインループ
			_town.SetButton ();
			_town.SetBackground ();
            _town.RefreshPlayerInfo();
            _town.RecognizeItem();
			_town.gameObject.SetActive (true);
			yield return _fadeInOutScreen.FadeInScreen ();
			// The loop waits here until the town finishes. After that, a non-null
			// EntryDungeonModel means a dungeon was picked; otherwise the player is sent back to
			// the title.
			yield return _town.TownProcess ();

            // ダンジョン実行題
            if (PlayingData.EntryDungeonModel != null)
            {
                StartCoroutine(GoDungeonIterator());
                yield break;
            }

            // フェードアウト
			yield return _fadeInOutScreen.FadeOutScreen ();
			_town.gameObject.SetActive (false);

            // タイトル画面に戻す
            PlayTitleBgm();
            TweenAlpha.Begin(_title.gameObject, 0.3f, 1);
            // Destroying the PlayingData object ends the run. The title buttons stay wired from
            // Start, so NewGame or LoadGame can begin again.
            GameObject.Destroy(PlayingData.gameObject);

            yield return _fadeInOutScreen.FadeInScreen();
        }

        /// <summary>
        /// ダンジョンシーンに遷移するイテレータ
        /// </summary>
        /// <returns></returns>
        IEnumerator GoDungeonIterator()
        {
            yield return _fadeInOutScreen.FadeOutScreen();
            // Loading the Dungeon scene leaves the persistent ProjectData and PlayingData objects
            // in place, so coming back re-enters Start with PlayingData set.
            Application.LoadLevel("Dungeon");
        }
	}
}

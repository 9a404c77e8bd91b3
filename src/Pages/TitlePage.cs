/*
 * Runs the title screen. It reads the three save slots and shows each slot's name and date, or an
 * empty state, then routes every button to a dialog, a store page or a scene change. Opening a
 * slot goes through OpenProject, which fills a persistent ProjectData object (building a default
 * project for an empty slot); LoadScene then fades out and loads MainMenu. The cached SaveData1–3
 * fields are shared by the open, post and delete handlers, so deleting a slot nulls its field and
 * later clicks see that slot as empty. Start also creates the profile, settings and frame objects,
 * each only while no object of that name exists, and keeps them across scene loads.
 */
using GALTETOR.DataModels;
using GALTETOR.Views;
using TELVOBEX.Views;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

namespace GALTETOR.Pages {
	public class TitlePage : MonoBehaviour {
		[SerializeField] private UIButton _tapArea;
		[SerializeField] private UIPanel _panel;
		[SerializeField] private SlotButtonView _openSlot1Button;
		[SerializeField] private SlotButtonView _openSlot2Button;
		[SerializeField] private SlotButtonView _openSlot3Button;
		[SerializeField] private UIButton _creatorWebButton;
		[SerializeField] private UIButton _storeButton;
		[SerializeField] private UIButton _playGameButton;
		[SerializeField] private UIButton _myPostedListButton;
		[SerializeField] private UIButton _settingButton;
		[SerializeField] private GameObject _preferenceDialogPrefab;
		[SerializeField] private GameObject _alertView;
		[SerializeField] private TransitionFadeInOut _fadeInOutScreen;
		[SerializeField] private GameObject _postCreatorWebDialogPrefab;
		[SerializeField] private GameObject _downloadedGameListPrefab;
		[SerializeField] private GameObject _myPostedProductListPrefab;
		[SerializeField] private CreateProjectConfirmView _confirmView;
		[SerializeField] private UIButton _debugButton;
		[SerializeField] private GameObject _kamcordRootPrefab;
		[SerializeField] private GameObject _frameRootPrefab;
		
		/// <summary>
		/// Slot contents read in Start; null means the slot has no save. The post-click lambdas
		/// read these fields at click time, so a deletion made in DeleteProjectConfirm is seen at
		/// once.
		/// </summary>
		private ProjectDataJson SaveData1;
		private ProjectDataJson SaveData2;
		private ProjectDataJson SaveData3;
		/// <summary>
		/// Static so other code can reach them. The objects behind them are kept with
		/// DontDestroyOnLoad and are created only when no object of that name exists yet.
		/// </summary>
		public static UserProfileObject UserProfile;
		public static OnlineSettings Settings;
		/// <summary>
		/// Tracks whether the tap area last faded the panel in, so each tap reverses it.
		/// </summary>
		private bool _showedPanel;
		
		
		/// <summary>
		/// The slot open handlers are registered before the SaveData fields are read, but they only
		/// read those fields when clicked.
		/// </summary>
		private void Start() {
			// Only Japanese and Chinese get their own localization; every other system language
			// falls back to English.
			if (Application.systemLanguage == SystemLanguage.Japanese) {
				Localization.language = "Japanese";
			} else if (Application.systemLanguage == SystemLanguage.Chinese) {
				Localization.language = "Chinese";
			} else {
				Localization.language = "English";
			}
			
			// 音楽を再生
			AudioManager.Instance.PlayBGM(TitleBgmName());
			
			// ボタンの登録
			EventDelegate.Add(_openSlot1Button.onClick, OpenProject1);
			EventDelegate.Add(_openSlot2Button.onClick, OpenProject2);
			EventDelegate.Add(_openSlot3Button.onClick, OpenProject3);
			
			EventDelegate.Add(_settingButton.onClick, () => {
				this.Create<PreferenceDialogView>(_preferenceDialogPrefab);
			});
				
			EventDelegate.Add(_creatorWebButton.onClick, () => {
				StartCoroutine(OpenCreatorWeb());
			});
			
			EventDelegate.Add(_storeButton.onClick, OpenStore);
			EventDelegate.Add(_playGameButton.onClick, ShowDownloadedGame);
			EventDelegate.Add(_myPostedListButton.onClick, ShowMyPostedProduct);
			
			// すでに保存されているデータをチェック
			SaveData1 = SaveFunction.Read<ProjectDataJson>(1);
			SaveData2 = SaveFunction.Read<ProjectDataJson>(2);
			SaveData3 = SaveFunction.Read<ProjectDataJson>(3);
			
			// Set shows the saved name and creation date; SetEmpty shows a blank slot.
			if (SaveData1 != null) {
				_openSlot1Button.Set(new ProjectInfo {Name = SaveData1.ProjectName, Date = SaveData1.CreateDate});
			} else {
				_openSlot1Button.SetEmpty();
			}
			
			if (SaveData2 != null) {
				_openSlot2Button.Set(new ProjectInfo {Name = SaveData2.ProjectName, Date = SaveData2.CreateDate});
			} else {
				_openSlot2Button.SetEmpty();
			}
			
			if (SaveData3 != null) {
				_openSlot3Button.Set(new ProjectInfo {Name = SaveData3.ProjectName, Date = SaveData3.CreateDate});
			} else {
				_openSlot3Button.SetEmpty();
			}
			
			EventDelegate.Add(_tapArea.onClick, () => {
				// On a launch where the main-menu help has not been visited yet, a tap skips the
				// panel and opens slot 1 directly through InitialLoad. Afterwards each tap toggles
				// the panel's alpha over 0.2 seconds.
				if (!SimpleHelpManager.IsVisited(SimpleHelpTypeKey.MainMenu)) {
					StartCoroutine(InitialLoad());
				} else {
					// TapAreaを押したら、panelをフェードイン/クリックしたら、panelをフェードアウト
					if (!_showedPanel) {
						TweenAlpha.Begin(_panel.gameObject, 0.2f, 1.0f);
						_showedPanel = true;
					} else {
						TweenAlpha.Begin(_panel.gameObject, 0.2f, 0f);
						_showedPanel = false;
					}
				}
			});
			
			// Delete requests carry the slot number and title from the button and always pass
			// through the confirmation coroutine.
			_openSlot1Button.onDeleteProject = (int s, string t) => {
				StartCoroutine(DeleteProjectConfirm(s, t));
			};
			
			_openSlot2Button.onDeleteProject = (int s, string t) => {
				StartCoroutine(DeleteProjectConfirm(s, t));
			};
			
			_openSlot3Button.onDeleteProject = (int s, string t) => {
				StartCoroutine(DeleteProjectConfirm(s, t));
			};
			
			EventDelegate.Add(_openSlot1Button.onPostClick, () => {
				ShowPostCreatorWebDialog(SaveData1);
			});
			
			EventDelegate.Add(_openSlot2Button.onPostClick, () => {
				ShowPostCreatorWebDialog(SaveData2);
			});
			
			EventDelegate.Add(_openSlot3Button.onPostClick, () => {
				ShowPostCreatorWebDialog(SaveData3);
			});
				
			
			
			// 広告系
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
				
			// KamcordでSetupKeyするためにOnlineSettingクラスを保存
			UserProfile up = UserProfileManagement.GetUserProfile();
			// Finding by name prevents a second copy when the title scene is loaded again, since
			// the first copy survives through DontDestroyOnLoad. An existing profile object is
			// left untouched.
			if (GameObject.Find("UserProfile") == null) {
				GameObject obj = new GameObject("UserProfile");
				UserProfile = obj.AddComponent<UserProfileObject>();
				UserProfile.Set(up);
				DontDestroyOnLoad(UserProfile);
			}

			if (GameObject.Find("Settings") == null) {
				GameObject obj = new GameObject("Settings");
				Settings = obj.AddComponent<OnlineSettings>();
				DontDestroyOnLoad(Settings);
			} else {
				// On a return visit the existing settings object is refreshed instead of
				// recreated.
				GameObject.Find("Settings").GetComponent<OnlineSettings>().Refresh();
			}
			
			// The callbacks are reassigned on every visit because they capture this page's
			// _creatorWebButton and prefab, which belong to the current scene.
			if (Settings != null) {
				Settings.hideCreatorWebButton = () => {
					_creatorWebButton.gameObject.SetActive(false);
				};
				
				
				Settings.showKamcordView = (KamcordSettings s) => {
					if (s.KamcordEnabled) {
						// Instantiate appends "(Clone)" to a copy's name, so this looks for a root
						// left by an earlier instantiation and keeps at most one.
						if (GameObject.Find("Kamcord(Clone)") == null) {
							GameObject kamcordRoot = Instantiate(_kamcordRootPrefab) as GameObject;
				
							DontDestroyOnLoad(kamcordRoot);
				
							Kamcord kamcord = GameObject.Find("KamcordPrefab").transform.GetComponent<Kamcord>();
							kamcord.SetupKey(s.DeveloperKey, s.DeveloperSecret, UILocalize.GetLocalizedString("Kamcord_Video"));
							
							// A stored VIDEO value of 0 hides the new root at once with a
							// zero-length tween to alpha 0; when the key is unset the default 1
							// leaves it shown.
							if (PlayerPrefs.GetInt("VIDEO", 1) == 0) {
								TweenAlpha.Begin(kamcordRoot, 0f, 0f);
							}
						}
					}
				};
			}
			
			// フレームボタンを設置
			if (GameObject.Find("Frame(Clone)") == null) {
				// Same one-copy rule as above: created once and kept across scene loads.
				GameObject frameRoot = Instantiate(_frameRootPrefab) as GameObject;
				DontDestroyOnLoad(frameRoot);
			}
			
			// A downloaded game quits to this scene: no game is being played any more, so a link
			// may open one again (the editor's MainMenuView clears it the same way).
			GALTETOR.Play.PlayManager.IsPlaying = false;
			WatchUrlScheme.Setup(this);
		}
		
		/// <summary>
		/// Prepares the shared ProjectData for slot select, then starts the scene change. For an
		/// empty slot it asks Sample or New, and returns without loading on any other answer. When
		/// first is true the prompt is skipped and empty stays false, the same as choosing Sample.
		/// The default project is built and written to the slot only by dataLoad, after the
		/// fade-out. For a filled slot, the cached JSON is copied in at once and the name is
		/// replaced by title.
		/// </summary>
		IEnumerator OpenProject(int select, string title, bool first = false) {
			ProjectData SaveData;
			// The ProjectData object is created once and kept across scenes, so later opens reuse
			// and overwrite it.
			if (GameObject.Find("ProjectData") == null) {
				GameObject obj = new GameObject("ProjectData");
				SaveData = obj.AddComponent<ProjectData>();
				DontDestroyOnLoad(SaveData);
			} else {
				SaveData = GameObject.Find("ProjectData").GetComponent<ProjectData>();
			}
			System.Action dataLoad = null;

			// A slot counts as new when its cached JSON is null. A select outside 1–3 never
			// matches here and falls to the switch below, which then copies nothing.
			if ((select == 1 && SaveData1 == null) || (select == 2 && SaveData2 == null) || (select == 3 && SaveData3 == null)) {
				bool empty = false;
				if (!first) {
					// select project confirm
					yield return _confirmView.AwaitResponse();
					if (_confirmView.Response == CreateProjectTypeResponse.Sample) {
						empty = false;
					} else if (_confirmView.Response == CreateProjectTypeResponse.New) {
						empty = true;
					} else {
						yield break;
					}
				}
				
				dataLoad = () => {
					ProjectDataJson saveData = new ProjectDataJson();
					saveData.DefaultProject(empty);
					saveData.ProjectName = title;
					saveData.OpenSlot = select;
					SaveData.SetFromJson(saveData, false);
					SaveFunction.Write(saveData, select);
				};
			} else {
				switch (select) {
				case 1:
					SaveData.SetFromJson(SaveData1, false);
					break;
				case 2:
					SaveData.SetFromJson(SaveData2, false);
					break;
				case 3:
					SaveData.SetFromJson(SaveData3, false);
					break;
				}
				SaveData.ProjectName = title;
			}
			
			// Set after SetFromJson on both paths, so ProjectData ends up holding the chosen slot
			// number.
			SaveData.OpenSlot = select;
			

			StartCoroutine(LoadScene(dataLoad));
			yield return null;
		}
		
		/// <summary>
		/// Asks for confirmation, showing the project title. Only a yes answer followed by a
		/// successful SaveFunction.Delete shows the done message, clears that slot's cached data
		/// and blanks every slot button whose data is now null. A failed delete shows nothing.
		/// </summary>
		IEnumerator DeleteProjectConfirm(int slot, string title) {
			AlertView al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, string.Format(UILocalize.GetLocalizedString("Delete_Project_Confirm"), title));
			yield return al.AwaitResponse();
			
			if (al.Response == true) {
				bool done = SaveFunction.Delete(slot);
				if (done) {
					CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Delete_Project_Done"));
						
				
					switch (slot) {
						case 1:
							SaveData1 = null;
							break;
						case 2:
							SaveData2 = null;
							break;
						case 3:
							SaveData3 = null;
							break;
					}
					
					if (SaveData1 == null) {
						_openSlot1Button.SetEmpty();
					}
					
					if (SaveData2 == null) {
						_openSlot2Button.SetEmpty();
					}
					
					if (SaveData3 == null) {
						_openSlot3Button.SetEmpty();
					}
				}
			}
		}
				
		/// <summary>
		/// Shared scene change into MainMenu: a 0.15 s pause, the screen fade-out, then beforeLoad
		/// (the new-project writer, or null for an existing slot) just before the level loads.
		/// </summary>
		IEnumerator LoadScene(System.Action beforeLoad) {
			yield return new WaitForSeconds (0.15f);
			
			yield return _fadeInOutScreen.FadeOutScreen();
			
			if (beforeLoad != null) {
				beforeLoad();
			}
			
			Application.LoadLevel("MainMenu");
		}
		
		/// <summary>
		/// First-launch path: fades out, waits 0.05 s, then opens slot 1 with the localized default
		/// name and first set to true, so no Sample/New prompt appears.
		/// </summary>
		IEnumerator InitialLoad() {
			yield return new WaitForSeconds (0.15f);
			
			yield return _fadeInOutScreen.FadeOutScreen();
			yield return new WaitForSeconds (0.05f);
			
			yield return StartCoroutine(OpenProject(1, UILocalize.GetLocalizedString("Default_Project_Name"), true));
		}
		
		IEnumerator OpenCreatorWeb() {
			yield return new WaitForSeconds(0.15f);
					
			yield return _fadeInOutScreen.FadeOutScreen();
			Application.LoadLevel("CreatorWeb");
		}
		
		/// <summary>
		/// The store page prefab is loaded from Resources on each click rather than held in a
		/// serialized field.
		/// </summary>
		void OpenStore() {
			GameObject prefab = (GameObject) Resources.Load("Prefabs/Store/StorePage");
			StorePage page = this.Create<StorePage>(prefab);
			StartCoroutine(page.ShowPage());
		}
		
		void ShowPostCreatorWebDialog(ProjectDataJson data) {
			PostCreatorWebView cwview = this.Create<PostCreatorWebView>(_postCreatorWebDialogPrefab);
			cwview.PostProject = data;
		}
		
		/// <summary>
		/// Playing a downloaded game first goes through ShowAdvertisement. The fade and the Play
		/// scene load start only in its completion callback.
		/// </summary>
		void ShowDownloadedGame() {
			DownloadedGameListView view = this.Create<DownloadedGameListView>(_downloadedGameListPrefab);
			
			view.onPlayGame = () => {
				this.ShowAdvertisement(() => {
					StartCoroutine(PlayGame());
				});
			};
		}
		
		
		/// <summary>
		/// Waits 0.2 s, fades out, waits another 0.15 s, then loads the Play scene.
		/// </summary>
		IEnumerator PlayGame() {
			yield return new WaitForSeconds (0.2f);
			
			yield return _fadeInOutScreen.FadeOutScreen();
			
			yield return new WaitForSeconds (0.15f);
			
			Application.LoadLevel("Play");
		}
		
		void ShowMyPostedProduct() {
			this.Create<MyPostedProductListView>(_myPostedProductListPrefab);
		}
		
		/// <summary>
		/// Random.Next excludes its upper bound, so each index from 0 to 3 is possible. A new
		/// Random is created on every call.
		/// </summary>
		public static string TitleBgmName() {
			string[] bgmList = { "dungeon1", "dungeon2", "dungeon3", "field4" };
			return bgmList[new System.Random().Next(0, bgmList.Length)];
		}
		
		/// <summary>
		/// An empty slot gets the localized default project name as its title.
		/// </summary>
		void OpenProject1() {
			StartCoroutine(OpenProject(1, SaveData1 != null ? SaveData1.ProjectName : UILocalize.GetLocalizedString("Default_Project_Name")));
		}
		
		void OpenProject2() {
			StartCoroutine(OpenProject(2, SaveData2 != null ? SaveData2.ProjectName : UILocalize.GetLocalizedString("Default_Project_Name")));
		}
		
		void OpenProject3() {
			StartCoroutine(OpenProject(3, SaveData3 != null ? SaveData3.ProjectName : UILocalize.GetLocalizedString("Default_Project_Name")));
		}

	}
}

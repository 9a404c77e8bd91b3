/*
 * Drives the main menu screen. On Start it wires each button and raises the information notice
 * mark, makes sure one persistent ProjectData object exists, and exposes that object through the
 * static SaveData. It also starts background music and queues the help sequences. The editor
 * buttons share one pattern: HideMenu plays the hide animation and only then creates the editor
 * view, whose onClose plays the show animation again. Test play and returning to the title both
 * fade the screen before loading another scene. Returning to the title destroys ProjectData, so
 * the next Start reads it from slot 1 again.
 */
using UnityEngine;
using System.Collections;
using GALTETOR.DataModels;
using GALTETOR.Pages;

namespace GALTETOR.Views
{
    public class MainMenuView : MonoBehaviour
    {
        [SerializeField]
        Animation _menuAnimation;
        [SerializeField]
        GameObject _dungeonCreateView;
        [SerializeField]
        GameObject _databasePrefab;
        [SerializeField]
        GameObject _townEditorPrefab;
        [SerializeField]
        GameObject _sceneEditorPrefab;
        [SerializeField]
        UIButton _editTownButton;
        [SerializeField]
        UIButton _editDungeonButton;
        [SerializeField]
        UIButton _editDatabaseButton;
        [SerializeField]
        UIButton _editSceneButton;
        [SerializeField]
        UIButton _testPlayButton;
        [SerializeField]
        UIButton _informationButton;
        [SerializeField]
        UISprite _infoNoticeMark;
        [SerializeField]
        UIButton _backTitleButton;
        [SerializeField]
        UIButton _saveButton;
        [SerializeField]
        UIButton _settingButton;
        [SerializeField]
        GameObject _preferenceDialogPrefab;
        [SerializeField]
        GameObject _informationDialogPrefab;

        [SerializeField]
        TransitionFadeInOut _fadeInOutScreen;
        [SerializeField]
        GameObject _alertView;
        
        /// <summary>
        /// Static handle to the ProjectData found in Start; CreateDungeon, TestPlay and Save read
        /// it.
        /// </summary>
        public static ProjectData SaveData;

        void Start()
        {
            Application.targetFrameRate = 60;
            
            GALTETOR.Play.PlayManager.IsPlaying = false;
            
            //クリックメソッドを登録
            EventDelegate.Add(_editTownButton.onClick, TownEdit);
            EventDelegate.Add(_editDungeonButton.onClick, CreateDungeon);
            EventDelegate.Add(_editDatabaseButton.onClick, Database);
            EventDelegate.Add(_editSceneButton.onClick, Scene);
            // Actions that run coroutines are wrapped in lambdas that call StartCoroutine, because
            // onClick takes a plain callback.
            EventDelegate.Add(_testPlayButton.onClick, () =>
                {
                    StartCoroutine(TestPlay());
                });

            EventDelegate.Add(_backTitleButton.onClick, () =>
                {
                    StartCoroutine(BackTitle());
                });

            EventDelegate.Add(_saveButton.onClick, () =>
            {
                StartCoroutine(Save());
            });
            
            EventDelegate.Add(_informationButton.onClick, ShowInformation);
            
            //情報があって、未だ見たことがなければ通知させる。   
            if (TitlePage.Settings.Information != null && PlayerPrefs.GetString("InformationKey") != TitlePage.Settings.Information.Key)
            {
                _infoNoticeMark.gameObject.SetActive(true);
                // The key is stored as soon as the mark is shown. As a result, the mark appears on
                // only one main menu entry per new information key, even if the dialog is never
                // opened.
                PlayerPrefs.SetString("InformationKey", TitlePage.Settings.Information.Key);
            }

            //プロジェクトがまだなければ作成
            if (GameObject.Find("ProjectData") == null)
            {
                // Read returns null when slot 1 has no saved data, which falls through to building
                // a fresh default project.
                var projectDataJson = SaveFunction.Read<ProjectDataJson>(1);
                if (projectDataJson == null)
                {
                    //プロジェクトを新規作成
                    projectDataJson = new ProjectDataJson();
                    projectDataJson.DefaultProject(false);
                }

                //プロジェクトデータのスロットを1に設定。
                var data = new GameObject("ProjectData").AddComponent<ProjectData>();    
                // The object survives scene loads, so later entries to this menu find it by name
                // and skip the read from storage; BackTitle is where it gets removed.
                DontDestroyOnLoad(data);
                data.SetFromJson(projectDataJson, false);
                data.OpenSlot = 1;
            }

            //保存データをロードする。
            SaveData = GameObject.Find("ProjectData").GetComponent<ProjectData>();

            //BGMを選択
            SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(RandomBgmName());

            EventDelegate.Add(_settingButton.onClick, () => {
                this.Create<PreferenceProjectDialogView>(_preferenceDialogPrefab);
            });

            //simple help
            if(SimpleHelpManager.IsVisited(SimpleHelpTypeKey.MainMenu))
                SimpleHelpManager.PlaySimpleHelp(this, SimpleHelpTypeKey.SaveNotice);            
            SimpleHelpManager.PlaySimpleHelp(this, SimpleHelpTypeKey.MainMenu);            


            //urlscheme for Web
            WatchUrlScheme.Setup(this);
        }

        void CreateDungeon()
        {
            // Each editor opener waits for HideMenu, so the view is built only after the hide
            // delay. Each opener registers BackMainMenu on the view's onClose to bring the menu
            // back.
            StartCoroutine(HideMenu(() => {
                var dungeon = this.Create<DungeonListView>(gameObject, _dungeonCreateView);
                dungeon.SetData(SaveData.Dungeon);
                EventDelegate.Add(dungeon.onClose, BackMainMenu);
            }));
        }

        void Database()
        {
            StartCoroutine(HideMenu(() => {
                var database = this.Create<GALTETOR.Pages.Database>(gameObject, _databasePrefab);
                EventDelegate.Add(database.onClose, BackMainMenu);
            }));
        }

        void Scene()
        {
            StartCoroutine(HideMenu(() => {
                var sceneEditor = this.Create<SceneEditor>(gameObject, _sceneEditorPrefab);
                EventDelegate.Add(sceneEditor.onClose, BackMainMenu);
            }));
        }

        void TownEdit()
        {
            StartCoroutine(HideMenu(() => {
                var townEditor = this.Create<GALTETOR.Pages.TownEdit>(gameObject, _townEditorPrefab);
                EventDelegate.Add(townEditor.onClose, BackMainMenu);
            
            }));
        }

        IEnumerator HideMenu(System.Action onHidden)
        {
            _menuAnimation.Play("HideMainUIAnimation");
            // A fixed delay: the callback runs 0.3 s after the animation starts, whatever the
            // animation's actual length.
            yield return new WaitForSeconds(0.3f);
            onHidden();
        }

        void BackMainMenu()
        {
            _menuAnimation.Play("ShowMainUIAnimation");
        }

        IEnumerator TestPlay()
        {
            // The fade and the hide animation start together. The 0.9 s wait matches the fade
            // time, so the project is saved once the screen is dark.
            _fadeInOutScreen.FadeOutScreen(0.9f);
            _menuAnimation.Play("HideMainUIAnimation");
            yield return new WaitForSeconds(0.9f);
            SaveData.Save();

            // The scene load is deferred to the advertisement's callback and then delayed a
            // further 0.15 s in GoTestPlay.
            this.ShowAdvertisement(() => {
                StartCoroutine(GoTestPlay());
            });    
        }

        IEnumerator GoTestPlay()
        {
            yield return new WaitForSeconds(0.15f);
            Application.LoadLevel("Play");
        }

        IEnumerator BackTitle()
        {
            // A yes/no confirmation; any response other than true leaves the menu as it is.
            var al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, message: UL.G("Back_Title_Confirm"));
            yield return al.AwaitResponse();
            // ProjectData is destroyed immediately, before the fade and the load, so the next
            // Start finds none and reloads slot 1 from storage. Changes that were not saved are
            // dropped.
            if(al.Response == true)
            {
                //プロジェクトデータを破棄する。
                DestroyImmediate(GameObject.Find("ProjectData"));

                yield return _fadeInOutScreen.FadeOutScreen();
                
                yield return new WaitForSeconds(0.2f);

                Application.LoadLevel("Title");
            }
        }

        IEnumerator Save()
        {                
            //projectDataからユーザーデータを更新
            SaveData.Save();

            // The alert appears only after Save returns; the coroutine then waits until it is
            // dismissed.
            var al = CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, message: UL.G("Save_Done"));
            yield return al.AwaitResponse();
        }

        void ShowInformation()
        {   
            //いちおうnullチェック
            if (TitlePage.Settings.Information != null)
            {
                //見たのでfalse
                _infoNoticeMark.gameObject.SetActive(false);
                InformationDialogView infoView = this.Create<InformationDialogView>(_informationDialogPrefab);
                infoView.SetInformation(TitlePage.Settings.Information);
            }

            else
            {
                // With no information loaded, an error alert is shown instead, and the notice mark
                // is left unchanged.
                CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, message: UL.G("Get_Info_Error"));
            }
        }

        public static string RandomBgmName()
        {
            var list = new string[]{"shop","title","town1"};

            var random = new System.Random();
            // Next's upper bound is exclusive, so index is 0, 1 or 2 for the three names; a new
            // Random is created on each call.
            var index = random.Next(0, list.Length);

            return list[index];
        }
    }
}

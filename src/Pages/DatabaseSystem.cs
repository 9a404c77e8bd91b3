/*
 * Edits the project-wide SystemModel: window theme, title and town BGM, five sound effects, the
 * project name and the title background image. SetSystem must be called first, because it stores
 * the model in CurrentModel and fills every control, and the handlers wired in Start write user
 * choices back into that model. Each sound choice goes through a BgmSelect view created per click.
 * The title image comes either from a bundled background or from a photo the user picks, which is
 * stored as base64 PNG.
 */
using System;
using System.Collections;
using UnityEngine;
using GALTETOR.Views;
using GALTETOR.Pages;
using System.Collections.Generic;
using GALTETOR.DataModels;

namespace GALTETOR.Pages
{
    public class DatabaseSystem : MonoBehaviour
    {
        [SerializeField] UIButton _windowThemeButton;
        [SerializeField] WindowFrameTheme _windowFrameThemeSprite;
        [SerializeField] WindowBackgroundTheme _windowBackgroundThemeSprite;
        [SerializeField] ButtonWithLabel _decideSeButton;
        [SerializeField] ButtonWithLabel _cancelSeButton;
        [SerializeField] ButtonWithLabel _levelUpSeButton;
        [SerializeField] ButtonWithLabel _useItemSeButton;
        [SerializeField] ButtonWithLabel _gameOverSeButton;
        [SerializeField] ButtonWithLabel _titleBgmButton;
        [SerializeField] ButtonWithLabel _townBgmButton;
        [SerializeField] UIInput _projectNameInput;
        [SerializeField] UIButton _titlePickerButton;
        [SerializeField] UIButton _titleBackgroundButton;
        [SerializeField] UITexture _backgroundTexture;
        [SerializeField] GameObject _titleBackgroundSelectPregab;
        /// <summary>
        /// Already placed in the scene and shown by fading its alpha in; its onSelect is subscribed
        /// once, in Start.
        /// </summary>
        [SerializeField] SystemWindowSelectView _windowSelectView;
        [SerializeField] GameObject _bgmSelectPrefab;
        [SerializeField] GameObject _alertView;

        /// <summary>
        /// The settings being edited, set by SetSystem; null until then, and every handler reads or
        /// writes it.
        /// </summary>
        SystemModel CurrentModel;

        void Start()
        {
            EventDelegate.Add(_windowThemeButton.onClick, () =>
                {
                    TweenAlpha.Begin(_windowSelectView.gameObject, 0.2f, 1);
                });

            // A theme choice updates both the frame sprite and the background sprite, so the
            // preview matches the model.
            _windowSelectView.onSelect += (x) =>
                {
                    CurrentModel.WindowTheme  = x;
                    _windowFrameThemeSprite.Set(x);
                    _windowBackgroundThemeSprite.Set(x);
                };

            EventDelegate.Add(_titleBgmButton.OnClick, () =>
                {
                    var vc = this.Create<BgmSelect>(gameObject, _bgmSelectPrefab);
                    vc.SetTable(CurrentModel.Bgm_Title, BgmOrSe.Bgm);
                    // The selector receives a track to resume: the name of the clip now playing,
                    // or MainMenuView.RandomBgmName() when nothing is playing. The sound-effect
                    // selectors below get no such name.
                    vc.ResumeBgm = AudioManager.Instance.AttachBGMSource.isPlaying ? AudioManager.Instance.AttachBGMSource.clip.name : MainMenuView.RandomBgmName();
                    // The selector reports the chosen list index and its display name; the index
                    // is stored in the model and the name shown on the button.
                    vc.onSelect = (index, name) =>
                        {
                            CurrentModel.Bgm_Title = index;
                            _titleBgmButton.SetText(name);
                        };
                });

            EventDelegate.Add(_townBgmButton.OnClick, () =>
                {
                    var vc = this.Create<BgmSelect>(gameObject, _bgmSelectPrefab);
                    vc.SetTable(CurrentModel.Bgm_Town, BgmOrSe.Bgm);
                    vc.ResumeBgm = AudioManager.Instance.AttachBGMSource.isPlaying ? AudioManager.Instance.AttachBGMSource.clip.name : MainMenuView.RandomBgmName();
                    vc.onSelect = (index, name) =>
                    {
                        CurrentModel.Bgm_Town = index;
                        _townBgmButton.SetText(name);
                    };
                });

            // Each sound-effect button repeats this pattern against its own SystemModel field,
            // with BgmOrSe.Se selecting the effect table.
            EventDelegate.Add(_decideSeButton.OnClick, () =>
                {
                    var vc = this.Create<BgmSelect>(gameObject, _bgmSelectPrefab);
                    vc.SetTable(CurrentModel.Se_Decide,  BgmOrSe.Se);
                    vc.onSelect = (index, name) =>
                    {
                        CurrentModel.Se_Decide = index;
                        _decideSeButton.SetText(name);
                    };
                });

            EventDelegate.Add(_cancelSeButton.OnClick, () =>
                {
                    var vc = this.Create<BgmSelect>(gameObject, _bgmSelectPrefab);
                    vc.SetTable(CurrentModel.Se_Cancel, BgmOrSe.Se);
                    vc.onSelect = (index, name) =>
                    {
                        CurrentModel.Se_Cancel = index;
                        _cancelSeButton.SetText(name);
                    };
                });

            EventDelegate.Add(_levelUpSeButton.OnClick, () =>
                {
                    var vc = this.Create<BgmSelect>(gameObject, _bgmSelectPrefab);
                    vc.SetTable(CurrentModel.Se_Level, BgmOrSe.Se);
                    vc.onSelect = (index, name) =>
                    {
                        CurrentModel.Se_Level = index;
                        _levelUpSeButton.SetText(name);
                    };
                });

            EventDelegate.Add(_useItemSeButton.OnClick, () =>
                {
                    var vc = this.Create<BgmSelect>(gameObject, _bgmSelectPrefab);
                    vc.SetTable(CurrentModel.Se_UseItem, BgmOrSe.Se);
                    vc.onSelect = (index, name) =>
                    {
                        CurrentModel.Se_UseItem = index;
                        _useItemSeButton.SetText(name);
                    };
                });

            EventDelegate.Add(_gameOverSeButton.OnClick, () =>
                {
                    var vc = this.Create<BgmSelect>(gameObject, _bgmSelectPrefab);
                    vc.SetTable(CurrentModel.Se_GameOver, BgmOrSe.Se);
                    vc.onSelect = (index, name) =>
                    {
                        CurrentModel.Se_GameOver = index;
                        _gameOverSeButton.SetText(name);
                    };
                });

            EventDelegate.Add(_projectNameInput.onChange, () =>
                {
                    // The project name is kept on SaveData rather than on SystemModel, and each
                    // edit is written through at once.
                    MainMenuView.SaveData.ProjectName = _projectNameInput.Text;
                });

            EventDelegate.Add(_titleBackgroundButton.onClick, TitleBackground);

            EventDelegate.Add(_titlePickerButton.onClick, () =>
                {
                    // Picking a custom photo first requires InduceStore.InductionToStore to return
                    // true.
                    if (!InduceStore.InductionToStore(this))
                    {
                        return;
                    }
                    // The selector is started with a cache path built by
                    // SaveFunction.ReturnFilePath. A false result shows the localized failure
                    // alert instead of starting the wait.
                    var result = LCPhotoSelector.Start(SaveFunction.ReturnFilePath("/select_photo_cache.png"));
                    if (result)
                    {
                        StartCoroutine(PhotoSelectorCallBack());
                    }
                    else
                    {
                        CommonAlertViewModel.ShowMessageSingle(this.gameObject, _alertView, null, UILocalize.GetLocalizedString("Image_Picker_Failed"));
                    }
                });
        }

        /// <summary>
        /// Waits for PhotoSelectWrapper to finish, and a null Result leaves the texture and the
        /// model unchanged. Otherwise the texture takes the photo's pixel size, so a 1280 by 720
        /// photo sets width 1280 and height 720, and the photo is stored as base64-encoded PNG in
        /// CustomTitleImageBase64.
        /// </summary>
        IEnumerator PhotoSelectorCallBack()
        {
            var photoSelect = new PhotoSelectWrapper();
            yield return photoSelect.BeginSelectPhoto(this);
            if (photoSelect.Result != null)
            {
                _backgroundTexture.mainTexture = photoSelect.Result;
                _backgroundTexture.width = photoSelect.Result.width;
                _backgroundTexture.height = photoSelect.Result.height;
                CurrentModel.CustomTitleImageBase64 = System.Convert.ToBase64String(photoSelect.Result.EncodeToPNG());
            }
        }

        /// <summary>
        /// Stores m and fills the form. The stored BGM and SE values are indexes into Bgm.BgmList()
        /// and Se.SeList(), so each must be within its list's range.
        /// </summary>
        public void SetSystem(SystemModel m)
        {
            CurrentModel = m;
            _windowFrameThemeSprite.Set(m.WindowTheme);
            _windowBackgroundThemeSprite.Set(m.WindowTheme);
            _titleBgmButton.SetText(Bgm.BgmList()[m.Bgm_Title]);
            _townBgmButton.SetText(Bgm.BgmList()[m.Bgm_Town]);
            _decideSeButton.SetText(Se.SeList()[m.Se_Decide]);
            _cancelSeButton.SetText(Se.SeList()[m.Se_Cancel]);
            _levelUpSeButton.SetText(Se.SeList()[m.Se_Level]);
            _useItemSeButton.SetText(Se.SeList()[m.Se_UseItem]);
            _gameOverSeButton.SetText(Se.SeList()[m.Se_GameOver]);
            _projectNameInput.Text = MainMenuView.SaveData.ProjectName;
            // A stored custom image takes precedence; TitleBackground is loaded from Resources
            // under Textures/ only when CustomTitleImageBase64 is null.
            if(m.CustomTitleImageBase64 != null)
            {
                _backgroundTexture.SetTexture(m.CustomTitleImageBase64, false);
            }
            else
            {
                _backgroundTexture.mainTexture = Resources.Load(string.Format("Textures/{0}", CurrentModel.TitleBackground)) as Texture;
            }
        }

        /// <summary>
        /// Opens a background chooser over the title lineup. A choice clears
        /// CustomTitleImageBase64, so the bundled background wins on the next SetSystem, and resets
        /// the texture to a fixed 640 by 1136 size, replacing any size set from a custom photo.
        /// </summary>
        void TitleBackground()
        {
            var vc = this.Create<GALTETOR.Views.BackgroundSelect>(_titleBackgroundSelectPregab);
            vc.Title = UILocalize.GetLocalizedString("Database_System_Title_Background_Title");
            vc.Prefix = ResourceProvider.TitleBackgroundLineup();
            vc.onBackgroundSelected = r =>
            {
                CurrentModel.TitleBackground = r;
                CurrentModel.CustomTitleImageBase64 = null;
                _backgroundTexture.mainTexture = Resources.Load(string.Format("Textures/{0}", r)) as Texture;
                _backgroundTexture.width = 640;
                _backgroundTexture.height = 1136;
            };
        }
    }
}

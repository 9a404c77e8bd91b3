using System.Collections;
using System.Collections.Generic;
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Play {
  /// <summary>
  /// タウンスクリーン
  /// </summary>
  public class Town : MonoBehaviour {
    #region UI

    /// <summary>
    /// タウン施設グリッド
    /// </summary>
    [SerializeField]
    private UIGrid _townFacilityGrid;

    /// <summary>
    /// ショップボタン
    /// </summary>
    [SerializeField]
    private UIButton _shopButton;

    /// <summary>
    /// 鍛冶屋ボタン
    /// </summary>
    [SerializeField]
    private UIButton _blacksmithButton;

    /// <summary>
    /// 倉庫ボタン
    /// </summary>
    [SerializeField]
    private UIButton _storageButton;

    /// <summary>
    /// ダンジョンへ行くボタン
    /// </summary>
    [SerializeField]
    private UIButton _goDungeonButton;

    /// <summary>
    /// 背景
    /// </summary>
    [SerializeField]
    private UITexture _background;

    #endregion

    /// <summary>
    /// ショッププレハブ
    /// </summary>
    [SerializeField]
    private GameObject _shopPrefab;
    /// <summary>
    /// 倉庫プレハブ
    /// </summary>
    [SerializeField]
    private GameObject _storagePrefab;
    /// <summary>
    /// 鍛冶屋プレハブ
    /// </summary>
    [SerializeField]
    private GameObject _blacksmithPrefab;
    /// <summary>
    /// ダンジョンへ行くダイアログプレハブ
    /// </summary>
    [SerializeField]
    private GameObject _goDungeonPrefab;

    /// <summary>
    /// タウンメニュー
    /// </summary>
    [SerializeField]
    private Townmenu _townMenu;

    /// <summary>
    /// フォーカストークン
    /// </summary>
    private CancelToken _token;
    
    /// <summary>
    /// ボタンを表示するかセット
    /// </summary>
    public void SetButton() {
      _shopButton.gameObject.SetActive(PlayManager.ProjectData.Town.Shop.Available);
      _blacksmithButton.gameObject.SetActive(PlayManager.ProjectData.Town.Blacksmith.Available);
      _storageButton.gameObject.SetActive(PlayManager.ProjectData.Town.Storage.Available);

      // Hidden buttons leave gaps until the grid is repositioned, so this must come after the
      // SetActive calls.
      _townFacilityGrid.Reposition();
    }

    /// <summary>
    /// タウンの処理
    /// </summary>
    public Coroutine TownProcess() {
      return StartCoroutine(TownProcessIterator());
    }

    /// <summary>
    /// タウンの処理のコルーチン
    /// </summary>
    private IEnumerator TownProcessIterator() {
      // A fresh token per run, so a cancel from an earlier visit to town cannot end this one
      // immediately.
      _token = new CancelToken();

      // BGMセット
      AudioManager.Instance.PlayBGM(PlayManager.ProjectData.System.Bgm_Town);

      // タウンメニューを表示
      _townMenu.ShowItem(_token);

      // Loops once per frame until the token is cancelled, which the dungeon selection callback
      // and the town menu's quit do; opening a shop, blacksmith or storage never ends this loop.
      while (!_token.IfThrowCancelRequest()) {
        yield return null;
      }

      // Reached after a dungeon is chosen or the town is quit; the town music fades as the
      // player leaves.
      AudioManager.Instance.FadeOutBGM();
    }

    /// <summary>
    /// 背景を更新
    /// </summary>
    public void SetBackground() {
      // A custom Base64 image takes precedence; the named texture under Textures/ is loaded only
      // when no custom image is set.
      if (PlayManager.ProjectData.Town.General.CustomTitleImageBase64 == null) {
        _background.mainTexture = Resources.Load(string.Format("Textures/{0}", PlayManager.ProjectData.Town.General.Background)) as Texture;
      } else {
        _background.SetTexture(PlayManager.ProjectData.Town.General.CustomTitleImageBase64, false);
      }
    }

    /// <summary>
    /// 現在の所持金と所持アイテムを再表示する
    /// </summary>
    public void RefreshPlayerInfo() {
      _townMenu.RefreshPlayerInfo();
    }

    /// <summary>
    /// アイテムを確認した状態にする
    /// </summary>
    public void RecognizeItem() {
      // 取得したアイテムを確認状態にする
      foreach (var i in PlayManager.PlayingData.Inventory) {
        // A null ViewedItemName marks the item as already seen.
        i.ViewedItemName = null;
      }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start() {
      // Handlers are added once in Start; calling this again would register each handler twice.
      EventDelegate.Add(_shopButton.onClick, Shop);
      EventDelegate.Add(_blacksmithButton.onClick, Blacksmith);
      EventDelegate.Add(_storageButton.onClick, Storage);
      EventDelegate.Add(_goDungeonButton.onClick, GoDungeon);
    }
    
    /// <summary>
    /// ショップを開く
    /// </summary>
    private void Shop() {
      // ショップを開く
      Shop shop = this.Create<Shop>(_shopPrefab);
      // Each click creates a new facility instance from its prefab and hands it the project's
      // settings for that facility.
      shop.SetShop(PlayManager.ProjectData.Town.Shop);
    }

    /// <summary>
    ///鍛冶屋を開く
    /// </summary>
    private void Blacksmith() {
      // 鍛冶屋を開く
      Blacksmith blacksmith = this.Create<Blacksmith>(_blacksmithPrefab);
      blacksmith.SetBlacksmith(PlayManager.ProjectData.Town.Blacksmith);
    }

    /// <summary>
    ///倉庫を開く
    /// </summary>
    private void Storage() {
      // 倉庫を開く
      Storage storage = this.Create<Storage>(_storagePrefab);
      storage.SetStorage(PlayManager.ProjectData.Town.Storage);
    }
    
    /// <summary>
    /// ダンジョンへ行く
    /// </summary>
    private void GoDungeon() {
      // ダンジョンを選択するダイアログを表示
      GoDungeonSelectionView view = this.Create<GoDungeonSelectionView>(_goDungeonPrefab);
      view.SetDungeon(PlayManager.ProjectData.Dungeon);
      // Stores the chosen dungeon before cancelling, so by the time TownProcess finishes,
      // EntryDungeonModel is already set for the caller.
      view.onDungeonSelect = (DungeonModel d) => {
        PlayManager.PlayingData.EntryDungeonModel = d;
        // フォーカスを進める
        _token.Cancel();
      };
    }

  }
}

/*
 * Fills one dungeon selection button from a DungeonModel and the shared play data, and forwards
 * the button's click to whatever handler is stored in onDungeonSelect. SetModel needs
 * PlayManager.PlayingData to already hold a clear-info entry for the dungeon, and Start wires the
 * click once.
 */
using GALTETOR.DataModels;
using UnityEngine;
using System.Linq;

namespace GALTETOR.Play
{
    /// <summary>
    /// ダンジョン選択項目として表示するボタンのクラス
    /// </summary>
    public class GoDungeonSelectionItem : MonoBehaviour
    {
        public delegate void OnDungeonSelect();

        [SerializeField]
        UIButton _button;
        [SerializeField]
        UILabel _nameLabel;
        [SerializeField]
        UILabel _tidemarkLabel;
        [SerializeField]
        GameObject _isClear;

        [SerializeField]
        UILabel _deathPenaltyLabel;
        [SerializeField]
        UILabel _saveSetting;
        [SerializeField]
        UILabel _escapeSetting;

        public OnDungeonSelect onDungeonSelect;

        /// <summary>
        /// ダンジョンを表すプロジェクトデータを渡す
        /// </summary>
        /// <param name="m"></param>
        public void SetModel(DungeonModel m)
        {
            _nameLabel.text = m.DungeonName;

            // Each death penalty name is appended with a trailing space, so two penalties give "A
            // B ". An empty list skips the loop, and the check below writes the localized "None"
            // instead.
            foreach (var penalty in m.DP)
            {
                _deathPenaltyLabel.text += DungeonModel.DPDesplayName(penalty) + " ";
            }

            if (m.DP.Count == 0)
                _deathPenaltyLabel.text = UILocalize.GetLocalizedString("None");

            _saveSetting.text = DungeonModel.AllowDesplayName(m.Save);
            _escapeSetting.text = DungeonModel.AllowDesplayName(m.Escape);

            // First throws if no clear-info entry has this UniqueId, so every dungeon shown here
            // needs one. NewGame creates one for each project dungeon.
            var clearInfo = PlayManager.PlayingData.DungeonClearInfo.First(x => x.UniqueId == m.UniqueId);
            _tidemarkLabel.text = clearInfo.Tidemark.ToString();
            _isClear.SetActive(clearInfo.IsClear);
        }

        void Start()
        {
            EventDelegate.Add(_button.onClick, () =>
            {
                if (onDungeonSelect != null) onDungeonSelect();
            });
        }


    }
}

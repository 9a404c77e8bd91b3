using GALTETOR.Play;
using UnityEngine;

namespace GALTETOR.Views {
    /// <summary>
    /// The hero's name, level, HP and gold in the town menu.
    /// </summary>
    public class PlayerInfoView : MonoBehaviour {
        [SerializeField]
        private UILabel _nameLabel = null;
        [SerializeField]
        private UILabel _levelLabel = null;
        [SerializeField]
        private UILabel _hpLabel = null;
        [SerializeField]
        private UILabel _moneyLabel = null;

        public void SetInfo(PlayingData data) {
            _nameLabel.text = PlayManager.ProjectData.Character.Name;
            _levelLabel.text = data.PlayerModel.Level.ToString();
            _hpLabel.text = data.PlayerModel.HpMax.ToString();
            _moneyLabel.text = data.Gold.ToString() + " G";
        }
    }
}

using GALTETOR.Play;
using UnityEngine;

namespace GALTETOR.Views {
    /// <summary>
    /// The hero's name, level, HP and gold in the town menu. It keeps the play data it was given,
    /// so what the shop, blacksmith or debug panel change shows at once.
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

        private PlayingData _data;

        public void SetInfo(PlayingData data) {
            _data = data;
            Refresh();
        }

        void Update() {
            if (_data != null) {
                Refresh();
            }
        }

        void Refresh() {
            _nameLabel.text = PlayManager.ProjectData.Character.Name;
            _levelLabel.text = _data.PlayerModel.Level.ToString();
            _hpLabel.text = _data.PlayerModel.HpMax.ToString();
            _moneyLabel.text = _data.Gold.ToString() + " G";
        }
    }
}

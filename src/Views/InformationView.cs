/*
 * Fills a status panel from a dungeon play model, showing the experience still needed for the next
 * level, the names of equipped items, gold, the deepest cleared floor and four stats. Base stats
 * come from the global PlayManager.PlayingData player model. Each equipped weapon, shield and
 * accessory found in the passed inventory adds its Atk, Def, Agi and Wis before the totals are
 * written.
 */
using GALTETOR.DataModels;
using GALTETOR.Play;
using System.Linq;
using UnityEngine;

namespace GALTETOR.Views {
    public class InformationView : MonoBehaviour {
        [SerializeField]
        private UILabel _tidemarkLabel = null;
        [SerializeField]
        private UILabel _weaponLabel = null;
        [SerializeField]
        private UILabel _shieldLabel = null;
        [SerializeField]
        private UILabel _accessoryLabel = null;
        [SerializeField]
        private UILabel _nextExpLabel = null;
        [SerializeField]
        private UILabel _moneyLabel = null;
        [SerializeField]
        private UILabel _atkLabel = null;
        [SerializeField]
        private UILabel _defLabel = null;
        [SerializeField]
        private UILabel _agiLabel = null;
        [SerializeField]
        private UILabel _wisLabel = null;

        public void SetInformation(DungeonPlayModel m) {
            // Growth curve entries are indexed by level minus one, so level 1 reads element 0, and
            // a level past the end of the curve makes ElementAt throw.
            var nextExp = m.Player.ExpGrowthCurve.ElementAt(m.Player.Level - 1).NextExp;
            // Shows the remaining gap; for example, NextExp 100 and CurrentExp 40 give "60".
            _nextExpLabel.text = (nextExp - m.Player.CurrentExp).ToString();

            var atk = PlayManager.PlayingData.PlayerModel.Atk;
            var def = PlayManager.PlayingData.PlayerModel.Def;
            var agi = PlayManager.PlayingData.PlayerModel.Agi;
            var wis = PlayManager.PlayingData.PlayerModel.Wis;

            // An item matches only when its UniqueId equals the equipped id; with no match, this
            // label keeps its earlier text and no bonus is added.
            var weaponItem = m.Inventory.FirstOrDefault(x => x.UniqueId == m.Player.EquippedWeaponId);
            if (weaponItem != null) {
                // The markup draws a yellow [E] marker, and [-] restores the previous color before
                // the name.
                _weaponLabel.text = "[ffff00][E][-] " + weaponItem.Name;

                atk += weaponItem.Atk;
                def += weaponItem.Def;
                agi += weaponItem.Agi;
                wis += weaponItem.Wis;
            }

            var shieldItem = m.Inventory.FirstOrDefault(x => x.UniqueId == m.Player.EquippedShieldId);
            if (shieldItem != null) {
                _shieldLabel.text = "[ffff00][E][-] " + shieldItem.Name;

                atk += shieldItem.Atk;
                def += shieldItem.Def;
                agi += shieldItem.Agi;
                wis += shieldItem.Wis;
            }

            var accessoryItem = m.Inventory.FirstOrDefault(x => x.UniqueId == m.Player.EquippedAccessoryId);
            if (accessoryItem != null) {
                _accessoryLabel.text = "[ffff00][E][-] " + accessoryItem.Name;

                atk += accessoryItem.Atk;
                def += accessoryItem.Def;
                agi += accessoryItem.Agi;
                wis += accessoryItem.Wis;
            }

            _moneyLabel.text = PlayManager.PlayingData.Gold.ToString() + " G";
            _atkLabel.text = atk.ToString();
            _defLabel.text = def.ToString();
            _agiLabel.text = agi.ToString();
            _wisLabel.text = wis.ToString();

            // First throws when no clear record matches the current dungeon's UniqueId, so one
            // must exist before this call.
            var clearInfo = PlayManager.PlayingData.DungeonClearInfo.First(x => x.UniqueId == m.DungeonSource.UniqueId);
            // A tidemark of 5, for example, shows as "5F".
            _tidemarkLabel.text = clearInfo.Tidemark + "F";
        }
    }
}

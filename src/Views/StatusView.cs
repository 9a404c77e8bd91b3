/*
 * Shows floor, level, HP and stamina in the status bar, with an HP gauge whose fill and colour
 * follow HP and whose length follows level.
 */
using UnityEngine;

namespace GALTETOR.Views
{
    public class StatusView : MonoBehaviour
    {
        public const int GaugeLength = 240;

        [SerializeField]
        private UILabel _floorLabel;
        [SerializeField]
        private UILabel _levelLabel;
        [SerializeField]
        private UILabel _hpLabel;
        [SerializeField]
        private UILabel _staminaLabel;
        [SerializeField]
        private UISprite _gaugeBack;
        [SerializeField]
        private UISprite _gaugeSprite;

        public Color normalColor;
        public Color crisisColor;
        public Color deadColor;

        public int Floor
        {
            set
            {
                // Write-only: floor 3 shows as "3F".
                _floorLabel.text = value + "F";
            }
        }

        public int Level
        {
            set
            {
                SetLevel(value);
            }
        }

        public int Stamina
        {
            set
            {
                _staminaLabel.text = value + "%";
            }
        }

        /// <summary>
        /// Max HP used by SetHp(int); set it, or call SetHp(hp, hpMax), before the first SetHp.
        /// </summary>
        public int _hpMax { get; set; }

        /// <summary>
        /// Gauge scale is hp / _hpMax clamped to 0..1: hp 30 of 80 gives 0.375, at or below 0.5, so
        /// label and gauge take crisisColor; above 0.5 the label is white and the gauge
        /// normalColor. At exactly 0 HP the label alone turns deadColor.
        /// </summary>
        public void SetHp(int hp)
        {
            // label
            _hpLabel.text = UILocalize.GetLocalizedString("Hp") + "  " + hp + "/" + _hpMax;

            // gauge
            float hpRate = Mathf.Clamp01((float)hp / _hpMax);
            _gaugeSprite.transform.localScale = new Vector3(hpRate, 1f, 1f);

            if (hpRate > 0.5)
            {
                _hpLabel.color = Color.white;
                _gaugeSprite.color = normalColor;
            }
            else if (hpRate <= 0.5)
            {
                _hpLabel.color = crisisColor;
                _gaugeSprite.color = crisisColor;
            }

            if (hp == 0)
            {
                _hpLabel.color = deadColor;
            }
        }

        public void SetHp(int hp, int hpMax)
        {
            _hpMax = hpMax;
            SetHp(hp);
        }

        public void SetStamina(int stamina)
        {
            _staminaLabel.text = string.Format("{0}%", stamina);

            if (stamina >= 50)
            {
                _hpLabel.color = Color.white;
            }
            else
            {
                _hpLabel.color = crisisColor;
            }

            if (stamina == 0)
            {
                _hpLabel.color = deadColor;
            }
        }

        /// <summary>
        /// The gauge grows 2 per level: level 10 gives a 260-wide back and a 256-wide fill.
        /// </summary>
        public void SetLevel(int level)
        {
            _levelLabel.text = "LV." + level;

            _gaugeBack.width = GaugeLength + 2 * level;
            _gaugeSprite.width = _gaugeBack.width - 4;
        }
    }
}

/*
 * Shows a number in a color chosen by its kind and plays the attached animation. Each method
 * writes the same text to the shadow label but colors only the main label: white for damage, green
 * for heal, light blue for stamina heal and blue for stamina damage.
 */
using UnityEngine;

namespace GALTETOR.Views
{
	public class DamagePopUpView : MonoBehaviour
	{
		[SerializeField]
		private UILabel _damageLabel;

		[SerializeField]
		private UILabel _shadowLabel;

		[SerializeField]
		private Animation _animation;

		public void PlayDamage(int damage)
		{
			_damageLabel.text = damage.ToString();
			_damageLabel.color = Color.white;
			_shadowLabel.text = damage.ToString();
			_animation.Play();
		}

		public void PlayHeal(int heal)
		{
			_damageLabel.text = heal.ToString();
			_damageLabel.color = Color.green;
			_shadowLabel.text = heal.ToString();
			_animation.Play();
		}

		public void PlayStaminaHeal(int heal)
		{
			_damageLabel.text = heal.ToString();
			_damageLabel.color = new Color(0f, 0.8f, 1f);
			_shadowLabel.text = heal.ToString();
			_animation.Play();
		}

		public void PlayStaminaDamage(int damage)
		{
			_damageLabel.text = damage.ToString();
			_damageLabel.color = Color.blue;
			_shadowLabel.text = damage.ToString();
			_animation.Play();
		}
	}
}

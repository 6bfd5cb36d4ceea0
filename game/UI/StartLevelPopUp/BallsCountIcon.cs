/*
 * Shows the energy a level costs to start, coloured by whether the player currently has enough
 * energy for it.
 */
using static Welvalin.Shared.Scripts.Game;
using TMPro;
using UnityEngine;

namespace Welvalin.UI.StartLevelPopUp
{
    public class BallsCountIcon : MonoBehaviour
    {
        [SerializeField]
        private Sprite _enoughSprite;

        [SerializeField]
        private Sprite _notEnoughSprite;

        [SerializeField]
        private TextMeshProUGUI _neededBallsCountText;

        [SerializeField]
        private Color _enoughEnergyColor;

        [SerializeField]
        private Color _notEnoughEnergyColor;

        public void Init(int energyCost)
        {
            _neededBallsCountText.text = energyCost.ToString();

            // The colour is chosen once per Init call, so it does not follow energy changes until
            // Init is called again.
            var notEnough = !Player.IsEnoughEnergyToStartLevel(energyCost);
            _neededBallsCountText.color = notEnough ? _notEnoughEnergyColor : _enoughEnergyColor;
        }
    }
}

/*
 * A ball card of the ball panel: shows how many balls of its category the player holds, and marks
 * the card when none are left.
 */
using Welvalin.Balls.Enums;
using Welvalin.Shared.Scripts;
using TMPro;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Balls
{
    public class BallView : MonoBehaviour
    {
        [SerializeField] private BallCategory _ballCategory;
        [SerializeField] private TextMeshProUGUI _countText;
        [SerializeField] private GameObject _emptyState;

        public void Refresh()
        {
            var count = Game.Player.GetBallCount(_ballCategory);
            _countText.text = count.ToString();
            _emptyState.SetActive(count <= 0);
        }
    }
}

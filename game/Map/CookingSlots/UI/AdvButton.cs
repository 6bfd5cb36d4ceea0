/*
 * Shows a reward-for-watching-an-ad button, with an optional reward count and a reward icon, by
 * wrapping an AdvButtonContent that holds the button's state logic. Each public Init variant first
 * calls ResetState, which creates the content object on first use and makes the GameObject
 * visible. It then writes the reward count and hands one of four states to the content: available,
 * limit exceeded with a countdown, already watched, or not available. Update forwards every frame
 * to the content so that a countdown keeps ticking. The reward icon is applied whenever the
 * component is enabled, and again when ResetSprite supplies a new sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.CookingSlots.UI
{
    public class AdvButton : MonoBehaviour
    {
        [SerializeField]
        private Button _watchAndGetRewardButton;
        [SerializeField]
        private TextMeshProUGUI _buttonText;
        [SerializeField]
        private TextMeshProUGUI _rewardCount;
        [SerializeField]
        private Sprite _rewardSpriteToSet;
        [SerializeField]
        private Image _rewardImageInPrefab;

        /// <summary>
        /// Created lazily in ResetState rather than serialized, so it stays null until one of the
        /// Init methods has run.
        /// </summary>
        private AdvButtonContent _advButtonContent;

        /// <summary>
        /// The content is built and wired to this component's button and label only once; later
        /// calls reuse it. Activating the GameObject lets a previously hidden button reappear on
        /// re-initialisation.
        /// </summary>
        private void ResetState()
        {
            if (_advButtonContent == null)
            {
                _advButtonContent = new AdvButtonContent();
                _advButtonContent.Setup(_watchAndGetRewardButton, _buttonText);
            }
            gameObject.SetActive(true);
        }

        public void Init(int rewardCount, UnityEngine.Events.UnityAction onAdvShowed, string buttonText = null)
        {
            ResetState();
            SetRewardCountText(rewardCount.ToString());
            _advButtonContent.Init(onAdvShowed, buttonText);
        }

        public void InitLimitExceeded(int rewardCount, System.Func<int> timerFunction, System.Action reinitAction)
        {
            ResetState();
            SetRewardCountText(rewardCount.ToString());
            _advButtonContent.InitLimitExceeded(timerFunction, reinitAction);
        }

        public void InitWatched(int rewardCount)
        {
            ResetState();
            SetRewardCountText(rewardCount.ToString());
            _advButtonContent.InitWatched();
        }

        public void InitNotAvailable()
        {
            ResetState();
            _advButtonContent.OnAdvNotAvailable();
        }

        /// <summary>
        /// The count label is optional on the prefab, so a missing reference just skips the text.
        /// </summary>
        private void SetRewardCountText(string text)
        {
            if (_rewardCount == null)
                return;
            
            _rewardCount.text = text;
        }

        /// <summary>
        /// The sprite is reapplied on every enable so the prefab image shows the chosen sprite even
        /// if it was swapped while the object was inactive.
        /// </summary>
        protected void OnEnable()
        {
            ApplySelectedSprite();
        }
        
        private void ApplySelectedSprite()
        {
            if (_rewardImageInPrefab != null && _rewardSpriteToSet != null)
                _rewardImageInPrefab.sprite = _rewardSpriteToSet;
        }
        
        /// <summary>
        /// Stores the sprite so later enables keep using it, and applies it right away for the case
        /// where the object is already active.
        /// </summary>
        public void ResetSprite(Sprite sprite)
        {
            _rewardSpriteToSet = sprite;
            ApplySelectedSprite();
        }
        
        protected void Update()
        {
            _advButtonContent.Update();
        }
    }
}

/*
 * A variant of the ad button with no reward count or icon, whose AdvButtonContent is serialized
 * and wired in the inspector instead of through Setup. Each Init method makes the GameObject
 * active and then sets the matching content state. Update forwards each frame so a limit countdown
 * keeps running.
 */
using UnityEngine;

namespace Welvalin.Map.CookingSlots.UI
{
    public class AdvButtonSimple : MonoBehaviour
    {
        [SerializeField]
        private AdvButtonContent _advButtonContent = new AdvButtonContent();
        

        /// <summary>
        /// Unity also calls a MonoBehaviour method with this name in the editor when the component
        /// is reset. Here its job is to show the button before each state change.
        /// </summary>
        private void Reset()
        {
            gameObject.SetActive(true);
        }

        public void Init(UnityEngine.Events.UnityAction onAdvShowed, string buttonText = null)
        {
            Reset();
            _advButtonContent.Init(onAdvShowed, buttonText);
        }

        public void InitLimitExceeded(System.Func<int> timerFunction, System.Action reinitAction)
        {
            Reset();
            _advButtonContent.InitLimitExceeded(timerFunction, reinitAction);
        }

        public void InitWatched()
        {
            Reset();
            _advButtonContent.InitWatched();
        }

        public void InitNotAvailable()
        {
            Reset();
            _advButtonContent.OnAdvNotAvailable();
        }

        protected void Update()
        {
            _advButtonContent.Update();
        }
    }
}

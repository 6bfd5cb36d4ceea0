/*
 * Plays the FMOD combo-badge start event as a one-shot each time OnMedalAppear is called.
 */
using FMODUnity;
using UnityEngine;

namespace Welvalin.EndLevelPanel
{
    public class MedalAnimationController : MonoBehaviour
    {
        public const string MedalAppearEvent = "event:/UI/End_level_panel/combo_badge_start";
        
        public void OnMedalAppear()
        {
            RuntimeManager.PlayOneShot(MedalAppearEvent);
        }
    }
}

/*
 * Inspector-set entry that links an interaction-building status to the object shown for it and to
 * the Animator used for taps.
 */
namespace Welvalin.Map.InteractionObjects.Controllers
{
    using Welvalin.Map.InteractionObjects.Enums;
    using UnityEngine;

    [System.Serializable]
    public struct InteractionGameObject
    {
        public InteractionObjectStatus Status;
        public GameObject StatusObject;
        public Animator TapAnimator;
    }
}

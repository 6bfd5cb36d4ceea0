/*
 * Collects a falling pickup when a collider tagged Bonus enters this trigger; tagged objects
 * without a Bonus component are ignored.
 */
using Welvalin.BuffsDebuffs;
using UnityEngine;

namespace Welvalin.Arkanoid.FingerPaddle
{
    public class BonusCatcher : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (!other.gameObject.CompareTag("Bonus"))
            {
                return;
            }

            var bonus = other.gameObject.GetComponent<Bonus>();
            if (bonus == null)
            {
                return;
            }

            bonus.Collect();
        }
    }
}

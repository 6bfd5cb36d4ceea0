/*
 * Collects an object entering the trigger when it is tagged Resource and carries a Resource
 * component. Other objects are ignored.
 */
using Welvalin.Level.Resources.Scripts;
using UnityEngine;

namespace Welvalin.Arkanoid.FingerPaddle
{
    public class ResourceCatcher : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (!other.gameObject.CompareTag("Resource"))
                return;

            var resource = other.gameObject.GetComponent<Resource>();
            
            if (resource == null)
                return;
            
            resource.Collect();
        }
    }
}

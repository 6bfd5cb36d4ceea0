namespace DigitalRuby.ThunderAndLightning
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Implement to watch for particle collisions
    /// </summary>
    public interface ICollisionHandler
    {
        /// <summary>
        /// Called when an object collides with particles<br/>
        /// https://docs.unity3d.com/ScriptReference/MonoBehaviour.OnParticleCollision.html
        /// </summary>
        /// <param name="obj">Game object</param>
        /// <param name="collision">Collision</param>
        /// <param name="collisionCount">Number of collisions</param>
        void HandleCollision(GameObject obj, List<ParticleCollisionEvent> collision, int collisionCount);
    }
}

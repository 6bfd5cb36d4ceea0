/*
 * Plays bounce sounds for the plain ball category. A collision counts only during the Game phase;
 * then the shared Ball collision handling runs, and the hit object's tag picks one of four FMOD
 * events, each played as a one-shot with the ball's Speed passed as its "Speed" parameter.
 */
using Welvalin.Balls.Enums;
using Welvalin.Level.Scenes.Scripts.Enums;
using FMODUnity;
using UnityEngine;

namespace Welvalin.Level.Balls.Scripts
{
    public class SimpleBall : Ball
    {
        public override BallCategory Category => BallCategory.Simple;

        protected override void OnCollisionEnter(Collision collision)
        {
            if (CurrentLevel.LevelPhase != LevelPhase.Game)
            {
                return;
            }

            base.OnCollisionEnter(collision);

            var obj = collision.gameObject;

            // Paddle hits get no sound here, and anything whose tag matches none of the checks
            // below is silent too.
            if (obj.CompareTag("Paddle"))
            {
                return;
            }
            
            if (obj.CompareTag("Brick"))
            {
                RuntimeManager.PlayOneShot(BallBounceBrick, "Speed", Speed);
            }
            else if (obj.CompareTag("Wall"))
            {
                RuntimeManager.PlayOneShot(BallBounce, "Speed", Speed);
            }
            else if (obj.CompareTag("ProtectiveWall"))
            {
                RuntimeManager.PlayOneShot(BallBounceWall, "Speed", Speed);
            }
            else if (obj.CompareTag("Fence"))
            {
                RuntimeManager.PlayOneShot(BallBounceFence, "Speed", Speed);   
            }
        }
    }
}

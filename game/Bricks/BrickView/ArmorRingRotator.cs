/*
 * Spins a ring about its local y axis at 30 degrees per second from a random start angle, keeping
 * it tilted 90 degrees on x.
 */
namespace Welvalin.Bricks.BrickView
{
    using UnityEngine;

    public class ArmorRingRotator : MonoBehaviour
    {
        private Transform _transform;

        private void Awake()
        {
            this._transform = this.transform;
        }

        private void Start()
        {
            // Random.Range with int arguments gives a whole-number start angle from 0 to 358.
            this._transform.localEulerAngles =
                new Vector3(90, Random.Range(0, 359), 0);
        }

        private void Update()
        {
            var rotation = this._transform.localEulerAngles;
            this._transform.localEulerAngles = new Vector3(
                rotation.x,
                rotation.y + (Time.deltaTime * 30),
                rotation.z);
        }
    }
}

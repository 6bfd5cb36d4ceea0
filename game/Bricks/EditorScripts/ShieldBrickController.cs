/*
 * Edit-mode helper that keeps each shield brick's orientation equal to the one in its config. Each
 * editor frame outside play mode, it collects the objects tagged ShieldBrick. It then copies the
 * config orientation to each brick that has no recorded orientation or one that differs from the
 * recorded value.
 */
namespace Welvalin.Bricks.EditorScripts
{
    using System.Collections.Generic;
    using UnityEngine;

    [ExecuteInEditMode]
    public class ShieldBrickController : MonoBehaviour
    {
        private readonly List<Brick> _shieldBricks = new List<Brick>();
        /// <summary>
        /// Keyed by the brick component's instance ID.
        /// </summary>
        private readonly Dictionary<int, ShieldOrientation> _currentOrientations = new Dictionary<int, ShieldOrientation>();

        private void Update()
        {
            if (!Application.isEditor || Application.isPlaying)
            {
                return;
            }

            this.Refresh();

            foreach (var shieldBrick in this._shieldBricks)
            {
                if (this._currentOrientations.ContainsKey(shieldBrick.GetInstanceID()))
                {
                    if (shieldBrick.BrickConfig.ShieldOrientation != this._currentOrientations[shieldBrick.GetInstanceID()])
                    {
                        RedrawOrientation(shieldBrick);
                    }
                }
                else
                {
                    RedrawOrientation(shieldBrick);
                }
            }
        }

        private void Refresh()
        {
            this._shieldBricks.RemoveAll(item => true);

            foreach (var shieldBrick in GameObject.FindGameObjectsWithTag("ShieldBrick"))
            {
                // Every tagged object needs a Brick component that is a ShieldBrick, since
                // RedrawOrientation casts it.
                this._shieldBricks.Add(shieldBrick.GetComponent<Brick>());
            }
        }

        private static void RedrawOrientation(Brick brick)
        {
            var shieldBrick = (ShieldBrick) brick;

            shieldBrick.Orientation = brick.BrickConfig.ShieldOrientation;
        }
    }
}

/*
 * Per-object settings for level objects, filled by Populate from saved LevelObjectData. One class
 * carries the fields of every kind. A bomb reads the Bomb values, a wagon the Wagon values and a
 * cannon the CannonCore values, and each ignores the rest.
 */
using Welvalin.Shared.Scripts.Save.Base;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    [ExecuteInEditMode]
    public class LevelObjectConfig : BaseSaveableObject
    {
        #region Serialized Fields

        public string Tag;
        public Vector3 Position;
        public Vector3 Rotation;

        public float BombDelay;
        public float BombRadius;
        public int BombDamage;

        public float WagonDistance;
        public float WagonMoveTime;

        public float CannonCoreSpeed;
        public int CannonCoreDamage;

        #endregion

        #region Public

        /// <summary>
        /// Copies field by field, so a field added to LevelObjectData takes effect only once it is
        /// copied here too.
        /// </summary>
        public virtual void Populate(LevelObjectData data)
        {
            Tag = data.Tag;
            Position = data.Position;
            Rotation = data.Rotation;

            BombDelay = data.BombDelay;
            BombRadius = data.BombRadius;
            BombDamage = data.BombDamage;

            WagonDistance = data.WagonDistance;
            WagonMoveTime = data.WagonMoveTime;

            CannonCoreSpeed = data.CannonCoreSpeed;
            CannonCoreDamage = data.CannonCoreDamage;
        }

        #endregion
    }
}

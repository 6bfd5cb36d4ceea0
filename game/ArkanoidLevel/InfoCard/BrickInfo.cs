/*
 * Info card entry tied to a brick type. GetName prefixes the enum name, so BrickName.Simple4
 * yields "Brick_Simple4".
 */
using System;
using Welvalin.Bricks.Enums;
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard
{
    [Serializable]
    public class BrickInfo : BaseInfo
    {
        [SerializeField] private BrickName _brickName;

        public BrickName BrickName => _brickName;

        #region Overrides of BaseInfo

        public override string GetName()
        {
            return "Brick_" + _brickName;
        }

        #endregion
    }
}

/*
 * Info card entry tied to a scene tag, which LevelObjectInfoController looks up with FindWithTag.
 * GetName prefixes the tag with "LevelObject_".
 */
using System;
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard
{
    [Serializable]
    public class LevelObjectInfo : BaseInfo
    {
        [SerializeField] private string _levelObjectTag;
        
        public string LevelObjectTag => _levelObjectTag;
        
        #region Overrides of BaseInfo

        public override string GetName()
        {
            return "LevelObject_" + _levelObjectTag;
        }

        #endregion
    }
}

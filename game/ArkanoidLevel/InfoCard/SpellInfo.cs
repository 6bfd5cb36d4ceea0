/*
 * Info card entry tied to a spell category, which SpellInfoController matches against. GetName
 * yields "Spell_" followed by the category's enum name.
 */
using System;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard
{
    [Serializable]
    public class SpellInfo : BaseInfo
    {
        [SerializeField] private SpellCategory _spellCategory;
        
        public SpellCategory SpellCategory => _spellCategory;
        
        #region Overrides of BaseInfo

        public override string GetName()
        {
            return "Spell_" + _spellCategory;
        }

        #endregion
    }
}

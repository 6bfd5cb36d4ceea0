/*
 * Spawns decoration prefabs for a given type. Init instantiates every inspector entry whose type
 * matches, so several entries of one type all appear and a type without entries spawns nothing.
 * Each call creates new instances and leaves earlier ones in place.
 */
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    public class DecorationManager : MonoBehaviour
    {
        #region SERIALIZABLE

        [System.Serializable]
        private class DecorationPrefab
        {
            public DecorationType DecorationType;
            public GameObject GameObject;
        }

        #endregion
        
        #region UNITY_INSPECTOR

        [SerializeField] private DecorationPrefab[] _prefabs;

        #endregion

        #region PUBLIC_FUNCTIONS
        
        public void Init(DecorationType type)
        {
            for (int i = 0; i < _prefabs.Length; i++)
            {
                if (_prefabs[i].DecorationType == type)
                {
                    Instantiate(_prefabs[i].GameObject);
                }
            }
        }
        #endregion
    }
}

/*
 * Sets up the fence layout for the current house once, at start. Every fence object and collider
 * is hidden first. The house id then chooses a layout, and the first config with that layout has
 * its listed objects and colliders activated.
 */
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
    public class FencePartsController : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _allGameObject;
        [SerializeField]
        private Collider[] _allColliders;
        [SerializeField]
        private FencePartsConfig[] _fencePartsConfigs;
        
        private Arkanoid.Level _level;
        private Arkanoid.Level Level => _level ? _level : _level = FindObjectOfType<Arkanoid.Level>();
        
        private void Start()
        {
            HideAll();
            // Ids 1–2 get all parts opened, 3–5 one hole and 6–8 two holes; any other id leaves
            // every part hidden.
            switch (Level.HouseModel.Settings.Id)
            {
                case 1:
                case 2:
                    Show(FencePartsPosition.AllPartsOpened);
                    break;
                case 3:
                case 4:
                case 5:
                    Show(FencePartsPosition.OneHole);
                    break;
                case 6:
                case 7:
                case 8:
                    Show(FencePartsPosition.TwoHoles);
                    break;
            }
        }

        private void HideAll()
        {
            for (int i = 0; i < _allGameObject.Length; i++)
            {
                _allGameObject[i].SetActive(false);
            }
            // Colliders are hidden through their game objects, so Show has to activate those game
            // objects rather than enable the colliders.
            for (int i = 0; i < _allColliders.Length; i++)
            {
                _allColliders[i].gameObject.SetActive(false);
            }
        }

        private void Show(FencePartsPosition position)
        {
            for (int i = 0; i < _fencePartsConfigs.Length; i++)
            {
                if (_fencePartsConfigs[i].FencePartsPosition != position)
                {
                    continue;
                }

                for (int j = 0; j < _fencePartsConfigs[i].VisibleGameObjects.Length; j++)
                {
                    _fencePartsConfigs[i].VisibleGameObjects[j].SetActive(true);
                }
                for (int j = 0; j < _fencePartsConfigs[i].VisibleColliders.Length; j++)
                {
                    _fencePartsConfigs[i].VisibleColliders[j].gameObject.SetActive(true);
                }
                // Only the first config matching the layout is applied; later matches are ignored,
                // and with no match everything stays hidden.
                return;
            }
        } 
    }
}

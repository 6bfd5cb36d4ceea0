/*
 * Places a consumable's sprite icon on the episode's world-space canvas at a world position; Init
 * sets it up and UpdatePosition moves it later. The canvas is found once by the
 * "EpisodeWorldSpaceCanvas" tag and cached.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class HouseConsumableIcon : MonoBehaviour
    {
        [SerializeField] private Image _image;
        
        private Canvas _worldSpaceCanvas;

        public void Init(InteractionObjectConsumable consumable, Vector3 position)
        {
            var sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(consumable);
            // If no sprite is found, the image keeps its current sprite.
            if (sprite != null)
                _image.sprite = sprite;

            SetPositionAndParent(position, WorldSpaceCanvas.transform);
        }
        
        public void UpdatePosition(Vector3 position)
        {
            transform.position = position;
        }

        private Canvas WorldSpaceCanvas
        {
            get
            {
                if (_worldSpaceCanvas)
                    return _worldSpaceCanvas;

                return _worldSpaceCanvas = GameObject
                    .FindGameObjectWithTag("EpisodeWorldSpaceCanvas")
                    .GetComponent<Canvas>();
            }
        }

        private void SetPositionAndParent(Vector3 position, Transform parent)
        {
            transform.SetParent(parent);
            transform.position = position;
            // SetParent keeps the world transform by default, which alters local scale and
            // rotation; resetting them makes the icon match the canvas.
            transform.localScale = Vector3.one;
            transform.localEulerAngles = Vector3.zero;
        }
    }
}

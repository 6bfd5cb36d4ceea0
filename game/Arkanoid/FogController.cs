/*
 * Holds the level's fog sections and publishes itself as a static Instance in Awake, so the last
 * controller to wake is the one returned. Start initialises every section with the Level, which
 * leaves each section inactive. After that the sections can be faded in or out together, or only
 * those inside given regions for a limited time.
 */
using Welvalin.Bricks.BrickSkills;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Arkanoid
{
    public class FogController: MonoBehaviour
    {
        [SerializeField] private FogSection[] _fogSections;

        public FogSection[] FogSections
        {
            get => _fogSections;
            set => _fogSections = value;
        }

        private static FogController _sFogController;
        public static FogController Instance => _sFogController;

        private Transform _transform;

        public Transform Transform => _transform ?? (_transform = transform);

        private Level _level;

        private Level Level => _level ?? (_level = FindObjectOfType<Level>());

        private void Awake()
        {
            _sFogController = this;
        }

        private void Start()
        {
            foreach (var fogSection in FogSections)
            {
                fogSection.Init(Level);
            }
        }

        /// <summary>
        /// A section is chosen when its local position lies within Position ± Size on x and z, with
        /// Size.y used as the z half-extent. For example, a region at x = 2 with Size.x = 1 covers
        /// sections from x = 1 to x = 3. A section inside several regions is activated once per
        /// region.
        /// </summary>
        public void ActivateFogArea(Region[] regions, float time)
        {
            for (int i = 0; i < regions.Length; i++)
            {
                for (int j = 0; j < _fogSections.Length; j++)
                {
                    var fogPosition = _fogSections[j].Transform.localPosition;
                    
                    if (fogPosition.x >= (regions[i].Position.x - regions[i].Size.x) && fogPosition.x <= (regions[i].Position.x + regions[i].Size.x) &&
                        fogPosition.z >= (regions[i].Position.z - regions[i].Size.y) && fogPosition.z <= (regions[i].Position.z + regions[i].Size.y))
                    {
                        _fogSections[j].Activate(time);
                    }
                }
            }
        }
                
        public void Activate()
        {
            foreach (var fogSection in FogSections)
                fogSection.Activate();
        }

        public void Inactivate()
        {
            foreach (var fogSection in FogSections)
                fogSection.Inactivate();
        }
    }
}

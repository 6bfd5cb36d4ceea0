/*
 * Creates and recycles in-level objects. Bricks and level objects are cloned from tag-keyed prefab
 * arrays. Clash balls, balls, floating texts and resource pickups are pooled: released instances
 * are deactivated, queued and handed out again before any new clone is made. Clash balls and
 * resources come back through their destroy events, which are subscribed on hand-out and
 * unsubscribed on return; balls and floating texts come back through SetBall and SetFloatingText.
 * Bonuses are not pooled, but only one live bonus per mode is allowed, tracked in a list that
 * shrinks when a bonus reports its destruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Arkanoid.UI;
using Welvalin.Balls.Enums;
using Welvalin.Bricks.LevelObjects;
using Welvalin.BuffsDebuffs;
using Welvalin.BuffsDebuffs.Bonuses;
using Welvalin.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Resources.Scripts;
using Welvalin.Shared.Scripts.Save.Configs;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Shared.Scripts
{
    public class PrefabFactory : MonoBehaviour
    {
        #region STRUCT

        [Serializable]
        public struct BallPrefab
        {
            public BallCategory BallCategory;
            public Ball Prefab;
        }

        [Serializable]
        public struct BonusPrefab
        {
            public BonusMode BonusMode;
            public BaseBonus Prefab;
        }

        [Serializable]
        public struct BrickPrefab
        {
            public string Tag;
            public GameObject Prefab;
        }

        [Serializable]
        public struct LevelObjectPrefab
        {
            public string Tag;
            public GameObject Prefab;
        }

        #endregion

        #region UNITY_INSPECTOR

        /// <summary>
        /// Tag lookups use First, so a missing tag throws and a duplicate tag resolves to its
        /// earliest entry.
        /// </summary>
        [SerializeField] private BrickPrefab[] _bricks;
        [SerializeField] private LevelObjectPrefab[] _levelObjects;
        [SerializeField] private BonusPrefab[] _bonuses;
        [SerializeField] private BallPrefab[] _ballPrefabs;
        [SerializeField] private FloatingText _resourceFloatingTextPrefab;
        [SerializeField] private GameObject _simpleBallPrefab;
        [SerializeField] private GameObject _bricKing;
        [SerializeField] private ClashBall _clashSimpleBall;
        [SerializeField] private ClashBall _clashFireBall;
        /// <summary>
        /// Seeds the resource pool in Awake; element 0 is also the template cloned when the pool
        /// runs dry, so the array needs at least one item.
        /// </summary>
        [SerializeField] private Resource[] _preInstantiatedResourcePrefabs;

        #endregion

        #region PRIVATE_VARIABLES

        private Dictionary<string, GameObject> _prefabs;
        /// <summary>
        /// Resources handed out and not yet destroyed; exposed live through ActiveResources.
        /// </summary>
        private readonly List<Resource> _activeResources;
        private readonly List<Bonus> _instantiatedBonuses;
        /// <summary>
        /// Only Simple and Fire get queues, and InstantiateClashBall indexes the dictionary
        /// directly, so any other category throws there.
        /// </summary>
        private readonly Dictionary<BallCategory, Queue<ClashBall>> _instantiatedClashes;
        /// <summary>
        /// GetBall indexes this directly, so only Simple and Fire can be requested; SetBall checks
        /// the key first.
        /// </summary>
        private readonly Dictionary<BallCategory, Queue<Ball>> _instatiateBalls;
        private readonly Queue<FloatingText> _instantiateFloatingTexts;
        private readonly Queue<Resource> _instantiatedResources;
        private UiController _uiController;

        #endregion

        #region UNITY_METHODS

        /// <summary>
        /// The readonly collections are built in the constructor so they exist before Awake seeds
        /// the resource pool.
        /// </summary>
        public PrefabFactory()
        {
            _activeResources = new List<Resource>();
            _instantiatedBonuses = new List<Bonus>();
            _instantiatedClashes = new Dictionary<BallCategory, Queue<ClashBall>>
            {
                { BallCategory.Simple, new Queue<ClashBall>() },
                { BallCategory.Fire, new Queue<ClashBall>() }
            };
            _instatiateBalls = new Dictionary<BallCategory, Queue<Ball>>
            {
                { BallCategory.Simple, new Queue<Ball>() },
                { BallCategory.Fire, new Queue<Ball>() }
            };
            _instantiateFloatingTexts = new Queue<FloatingText>();
            _instantiatedResources = new Queue<Resource>();
        }

        #endregion
        
        #region FUNCTIONS

        /// <summary>
        /// Returns the live list, not a copy, so callers see and can change pool state.
        /// </summary>
        public List<Resource> ActiveResources => _activeResources;
        public List<Bonus> InstantiatedBonuses => _instantiatedBonuses;

        #endregion

        #region UNITY_METHODS

        private void Awake()
        {
            for (int index = 0; index < _preInstantiatedResourcePrefabs.Length; index++)
            {
                _instantiatedResources.Enqueue(_preInstantiatedResourcePrefabs[index]);
            }
        }
        #endregion

        /// <summary>
        /// Both end-level helpers make a fresh clone on every call; nothing here pools or releases
        /// them.
        /// </summary>
        public GameObject GetEndLevelPanelSimpleBall()
        {
            return Instantiate(_simpleBallPrefab);
        }
        
        public GameObject GetEndLevelPanelKing()
        {
            return Instantiate(_bricKing);
        }
        
        public void InstantiateClashBall(BallCategory ballCategory, Vector3 position)
        {
            ClashBall clashBall;

            // A queued ball is reactivated and reused; otherwise a new one is cloned, with every
            // category other than Simple using the fire prefab.
            if (_instantiatedClashes[ballCategory].Any())
            {
                clashBall = _instantiatedClashes[ballCategory].Dequeue();
                clashBall.gameObject.SetActive(true);
            }
            else
            {
                clashBall = ballCategory == BallCategory.Simple
                    ? Instantiate(_clashSimpleBall).GetComponent<ClashBall>()
                    : Instantiate(_clashFireBall).GetComponent<ClashBall>();
            }

            // Subscribing on every hand-out is balanced by the unsubscribe in OnClashBallDestroy,
            // so a reused ball never holds more than one handler.
            clashBall.OnDestroyed += OnClashBallDestroy;
            clashBall.SetLocation(position);
        }
        
        private void OnClashBallDestroy(ClashBall clashBall)
        {
            clashBall.gameObject.SetActive(false);

            clashBall.OnDestroyed -= OnClashBallDestroy;

            if (!_instantiatedClashes.ContainsKey(clashBall.BallCategory))
            {
                Debug.LogError($"No key in Clashes queue: {clashBall.BallCategory}");
            }

            _instantiatedClashes[clashBall.BallCategory].Enqueue(clashBall);
        }

        public BrickConfig InstantiateBrick(string brickTag)
        {
            GameObject obj = _bricks.First(b => b.Tag == brickTag).Prefab;
            // The prefab asset itself is set inactive, so the clone starts inactive and its Awake
            // and OnEnable wait until the caller activates it after configuring it.
            obj.SetActive(false);
            return Instantiate(obj).GetComponent<BrickConfig>();
        }

        public LevelObjectConfig InstantiateLevelObject(string levelObjectTag)
        {
            GameObject obj = _levelObjects.First(b => b.Tag == levelObjectTag).Prefab;
            obj.SetActive(false);
            return Instantiate(obj).GetComponent<LevelObjectConfig>();
        }

        public Resource InstantiateResource(BrickResourceDropConfig dropConfig, Vector3 position)
        {
            // When the pool is empty, element 0 of the seed array is cloned under the same parent
            // as the seed objects.
            Resource resourcePrefab = _instantiatedResources.Any()
                ? _instantiatedResources.Dequeue()
                : Instantiate(_preInstantiatedResourcePrefabs[0],
                    _preInstantiatedResourcePrefabs[0].transform.parent);

            // Unity's overloaded null check also treats a destroyed queued object as null, in
            // which case nothing is handed out.
            if (resourcePrefab == null)
            {
                return null;
            }

            Resource resource = resourcePrefab.GetComponent<Resource>();
            // The resource is configured with type, count and position before it is activated, so
            // enabling sees the final data.
            resource.Init(dropConfig.Type, dropConfig.Count, position);
            resource.OnResourceDestroyed += OnResourceDestroyed;
            resource.gameObject.SetActive(true);
            
            _activeResources.Add(resource);

            return resource;
        }
        
        /// <summary>
        /// Reverses InstantiateResource: drop the handler, deactivate, move the resource from the
        /// active list back into the pool.
        /// </summary>
        private void OnResourceDestroyed(Resource resource)
        {
            resource.OnResourceDestroyed -= OnResourceDestroyed;
            resource.gameObject.SetActive(false);
            _activeResources.Remove(resource);
            _instantiatedResources.Enqueue(resource);
        }

        public void InstantiateBonus(BonusMode bonusMode, Vector3 position)
        {
            // While a bonus of this mode is still live, a second request is ignored.
            foreach (Bonus bon in _instantiatedBonuses)
            {
                if (bon.Mode == bonusMode)
                {
                    return;
                }
            }

            BaseBonus clone = Instantiate(GetBonusPrefab(bonusMode));

            if (clone == null)
            {
                return;
            }

            clone.transform.position = position;
            // Rotation and scale are reset so the clone does not inherit values from whatever was
            // passed in.
            clone.transform.localEulerAngles = Vector3.zero;
            clone.transform.localScale = Vector3.one;
            clone.Body.SetActive(true);
            clone.Bonus.OnBonusDestroyed += OnBonusDestroyed;
            _instantiatedBonuses.Add(clone.Bonus);
        }
        
        public void InstantiateBonus(BonusMode bonusMode, Bricks.Brick brick)
        {
            // Height is fixed at 3 while x and z follow the brick, e.g. a brick at (2, 0, 5) drops
            // its bonus at (2, 3, 5).
            InstantiateBonus(bonusMode, new Vector3(brick.Transform.position.x, 3, brick.Transform.position.z));
        }

        private void OnBonusDestroyed(Bonus bonus)
        {
            // Only the list entry is removed, which lets the next request for this mode create a
            // new bonus.
            _instantiatedBonuses.Remove(bonus);
        }

        public Ball GetBall(BallCategory category)
        {
            Ball ball = _instatiateBalls[category].Any()
                ? _instatiateBalls[category].Dequeue()
                : Instantiate(_ballPrefabs.First(b => b.BallCategory == category).Prefab);

            ball.gameObject.SetActive(true);
            // Reset on every hand-out so a pooled ball does not keep the flag from its previous
            // use.
            ball.IsAdditionalBall = false;
            return ball;
        }

        public void SetBall(Ball ball)
        {
            ball.gameObject.SetActive(false);

            // A ball whose category has no queue is only deactivated and is not kept for reuse.
            if (_instatiateBalls.ContainsKey(ball.Category))
            {
                _instatiateBalls[ball.Category].Enqueue(ball);
            }
        }

        public FloatingText GetFloatingText()
        {
            FloatingText floatingText = _instantiateFloatingTexts.Any()
                ? _instantiateFloatingTexts.Dequeue()
                : Instantiate(_resourceFloatingTextPrefab);

            floatingText.gameObject.SetActive(true);
            return floatingText;
        }

        public void SetFloatingText(FloatingText floatingText)
        {
            floatingText.gameObject.SetActive(false);
            // The queue does not check for duplicates, so a text must not be returned again while
            // it is already queued.
            _instantiateFloatingTexts.Enqueue(floatingText);
        }

        /// <summary>
        /// Linear search where the first matching entry wins; returns null when the mode has no
        /// entry.
        /// </summary>
        public BaseBonus GetBonusPrefab(BonusMode bonusMode)
        {
            for (int i = 0; i < _bonuses.Length; i++)
            {
                if (_bonuses[i].BonusMode == bonusMode)
                {
                    return _bonuses[i].Prefab;
                }
            }

            return null;
        }
    }
}

/*
 * Animates a resource payout as a burst of pooled flying sprites that travel from a start point
 * toward a target. Each public Spawn overload starts an Init coroutine, which finds the settings
 * for the resource type, picks a container by value range, splits the value across the container's
 * sprites and releases them group by group, with optional delays. Sprites come from a queue filled
 * in Awake, and a new one is instantiated when the queue is empty. When a sprite raises OnMoveEnd
 * it is deactivated and queued again. Each sprite carries its share of the value in the callback
 * handed to FlyingResource.Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Managers;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.FlyingResources
{
    public class FlyingResourcesManager : MonoSingleton<FlyingResourcesManager>
    {
        [SerializeField]
        private FlyingResource _flyingResourcePrefab;
        [SerializeField]
        private Camera _uiCamera;
        [SerializeField]
        private FlyingResourcesParams[] _flyingResourcesParams;
        [SerializeField]
        private FlyingResource[] _preinstantiatedResources;        

        private const float DownscaleSizeFactor = 0.8f;

        /// <summary>
        /// Set from the chosen container just before each InitResource call, which reads them to
        /// pick a random size, so they hold the values of the latest call.
        /// </summary>
        private int _minSize;
        private int _maxSize;

        private Transform _transform;
        /// <summary>
        /// Caches the component transform; Unity's bool check fetches it again if the cached
        /// reference is null or destroyed.
        /// </summary>
        private Transform Transform
        {
            get
            {
                if (_transform)
                {
                    return _transform;
                }

                return _transform = transform;
            }
        }

        /// <summary>
        /// Idle sprites ready for reuse.
        /// </summary>
        private readonly Queue<FlyingResource> _queue = new Queue<FlyingResource>();
        private ResourceController _resourceController;
        /// <summary>
        /// Found with FindObjectOfType on first use, and again if the cached one was destroyed;
        /// only the first Init overload reads it, for the target position.
        /// </summary>
        private ResourceController ResourceController
        {
            get
            {
                if (_resourceController)
                {
                    return _resourceController;
                }

                return _resourceController = FindObjectOfType<ResourceController>();
            }
        }

        /// <summary>
        /// A scene object's position goes to screen space through Camera.main and then into the UI
        /// camera's world space, so it lines up with the UI-layer sprites; Camera.main must exist.
        /// </summary>
        public void Spawn(int count, ResourceType resourceType, Transform start)
        {
            var point = Camera.main.WorldToScreenPoint(start.position);
            point = _uiCamera.ScreenToWorldPoint(point);

            StartCoroutine(Init(count, resourceType, point));
        }

        /// <summary>
        /// Already on the UI layer, so its position is used directly; the target comes from
        /// ResourceController.
        /// </summary>
        public void Spawn(int count, ResourceType resourceType, RectTransform start)
        {
            StartCoroutine(Init(count, resourceType, start.position));
        }

        public void Spawn(int count, ResourceType resourceType, RectTransform start, RectTransform target, Action<int> callback)
        {
            StartCoroutine(Init(count, resourceType, start.position, target.position, callback));
        }
        
        /// <summary>
        /// Spell payouts use the settings entry whose ResourceType is None.
        /// </summary>
        public void Spawn(int count, SpellCategory spellCategory, RectTransform start, RectTransform target, Action<int> callback)
        {
            StartCoroutine(Init(count, spellCategory, start.position, target.position, callback));
        }

        /// <summary>
        /// Prewarms the pool: each preinstantiated sprite is reset and subscribed to OnMoveEnd, so
        /// it returns to the queue after every flight, like prefab instances do.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _queue.Clear();

            foreach (var instance in _preinstantiatedResources)
            {
                instance.Transform.localScale = Vector3.one;
                instance.Transform.localPosition = Vector3.zero;
                instance.OnMoveEnd += OnResourceMoveAndHandler;
                _queue.Enqueue(instance);
            }

        }

        /// <summary>
        /// The container is the first whose inclusive MinValue..MaxValue range holds the value,
        /// otherwise the first container; First throws if the type has no settings entry or no
        /// containers.
        /// </summary>
        private System.Collections.IEnumerator Init(int value, ResourceType resourceType, Vector3 start)
        {
            var settings = _flyingResourcesParams.First(f => f.ResourceType == resourceType);
            var container = settings.ResourceContainer.Any(r => r.MinValue <= value && value <= r.MaxValue)
                ? settings.ResourceContainer.First(r => r.MinValue <= value && value <= r.MaxValue)
                : settings.ResourceContainer.First();

            var count = 0;
            var index = 0;

            FMODUnity.RuntimeManager.PlayOneShot(settings.ResourceInitSound);
            var parameters = container.Groups[index];
            // count tracks the sprites emitted in the current group. Once it passes the group's
            // Count and another group remains, the loop moves on, waiting DelayForGroup first. The
            // last group takes every remaining sprite: with groups of Count 3 and 2 and
            // ElementsCount 7, three sprites use group 0 and four use group 1.
            for (var i = 0; i < container.ElementsCount; i++)
            {
                count++;

                if (count > parameters.Count && container.Groups.Length - 1 > index)
                {
                    count = 1;
                    index++;
                    parameters = container.Groups[index];

                    if(parameters.DelayForGroup > 0)
                        yield return new WaitForSeconds(parameters.DelayForGroup);
                }
                
                // A scatter point inside a square of half-width MaxRadius around the start,
                // keeping z; it becomes the first leg of the two-target move.
                var randomPoint = new Vector3(
                    start.x + UnityEngine.Random.Range(-1f, 1f) * parameters.MaxRadius,
                    start.y + UnityEngine.Random.Range(-1f, 1f) * parameters.MaxRadius,
                    start.z
                );

                // Integer division, with the remainder added to the first sprite so the shares sum
                // to value: value 10 over 3 sprites gives 4, 3, 3. The loop body runs only when
                // ElementsCount is at least 1, so this never divides by zero.
                var finalValue = value / container.ElementsCount;

                if (i == 0)
                {
                    finalValue += value - finalValue * container.ElementsCount;
                }
                _minSize = container.MinSize;
                _maxSize = container.MaxSize;
                // The target position is queried again for each sprite.
                InitResource(start, randomPoint, ResourceController.GetTargetPosition(resourceType), resourceType, finalValue, parameters, settings.ResourceEndSound);
            }

        }

        /// <summary>
        /// Same grouping and splitting as above, but with no init sound and no scatter point: each
        /// sprite flies straight to the target and reports its share through callback.
        /// </summary>
        private System.Collections.IEnumerator Init(int value, ResourceType resourceType, Vector3 start, Vector3 target, Action<int> callback)
        {
            var settings = _flyingResourcesParams.First(f => f.ResourceType == resourceType);
            var container = settings.ResourceContainer.Any(r => r.MinValue <= value && value <= r.MaxValue) ? settings.ResourceContainer.First(r => r.MinValue <= value && value <= r.MaxValue) : settings.ResourceContainer.First();

            var count = 0;
            var index = 0;

            var parameters = container.Groups[index];
            for (var i = 0; i < container.ElementsCount; i++)
            {
                count++;

                if (count > parameters.Count && container.Groups.Length - 1 > index)
                {
                    count = 1;
                    index++;
                    parameters = container.Groups[index];
                    if (parameters.DelayForGroup > 0f)
                    {
                        yield return new WaitForSeconds(parameters.DelayForGroup);
                    }
                }

                var finalValue = value / container.ElementsCount;

                if (i == 0)
                {
                    finalValue += value - finalValue * container.ElementsCount;
                }
                
                _minSize = container.MinSize;
                _maxSize = container.MaxSize;
                // finalValue is declared inside the loop body, so each closure captures its own
                // share and receives, for example, 4, 3 and 3 rather than the last value.
                InitResource(start, target, resourceType, parameters, settings.ResourceEndSound, () =>
                {
                    callback.Invoke(finalValue);
                });
            }
        }
        
        /// <summary>
        /// Mirrors the previous overload, but the sprite is initialised with a spell category and
        /// the settings come from the None entry.
        /// </summary>
        private System.Collections.IEnumerator Init(int value, SpellCategory spellCategory, Vector3 start, Vector3 target, Action<int> callback)
        {
            var settings = _flyingResourcesParams.First(f => f.ResourceType == ResourceType.None);
            var container = settings.ResourceContainer.Any(r => r.MinValue <= value && value <= r.MaxValue) ? settings.ResourceContainer.First(r => r.MinValue <= value && value <= r.MaxValue) : settings.ResourceContainer.First();

            var count = 0;
            var index = 0;

            var parameters = container.Groups[index];
            for (var i = 0; i < container.ElementsCount; i++)
            {
                count++;

                if (count > parameters.Count && container.Groups.Length - 1 > index)
                {
                    count = 1;
                    index++;
                    parameters = container.Groups[index];
                    if (parameters.DelayForGroup > 0f)
                    {
                        yield return new WaitForSeconds(parameters.DelayForGroup);
                    }
                }

                var finalValue = value / container.ElementsCount;

                if (i == 0)
                {
                    finalValue += value - finalValue * container.ElementsCount;
                }
                
                _minSize = container.MinSize;
                _maxSize = container.MaxSize;
                InitResource(start, target, spellCategory, parameters, settings.ResourceEndSound, () =>
                {
                    callback.Invoke(finalValue);
                });
            }
        }
        
        /// <summary>
        /// Used for the first overload: the sprite moves through target1 and then target2, and on
        /// Init's callback it posts an InterfaceResourceChangedMessage with its share.
        /// </summary>
        private void InitResource(Vector3 startPosition, Vector3 target1, Vector3 target2, ResourceType resourceType, int value, ResourceSpownParametersContainer parameters, string soundEvent)
        {
            var instance = _queue.Count > 0 ? _queue.Dequeue() : InitNewResource();
            instance.SoundEvent = soundEvent;
            // Sizes are scaled by DownscaleSizeFactor: a container with MinSize 50 and MaxSize 100
            // yields a square between 40 and 80.
            var size = UnityEngine.Random.Range(_minSize * DownscaleSizeFactor, _maxSize * DownscaleSizeFactor);
            instance.RectTransform.sizeDelta = new Vector2(size, size);
            // Keeps the sprite's own z so that only x and y come from the start point.
            startPosition.z = instance.transform.position.z;
            instance.Transform.position = startPosition;
            instance.Init(resourceType, () =>
            { 
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new InterfaceResourceChangedMessage(resourceType, value));
            }, parameters);
            instance.IsActive = true;
            instance.Move(target1, target2);
        }

        /// <summary>
        /// Same setup as above, but the sprite makes a single move and runs the caller's callback
        /// in place of posting a message.
        /// </summary>
        private void InitResource(Vector3 startPosition, Vector3 targetPosition, ResourceType resourceType, ResourceSpownParametersContainer parameters, string soundEvent, Action callback)
        {
            var instance = _queue.Count > 0 ? _queue.Dequeue() : InitNewResource();
            instance.SoundEvent = soundEvent;
            var size = UnityEngine.Random.Range(_minSize * DownscaleSizeFactor, _maxSize * DownscaleSizeFactor);
            instance.RectTransform.sizeDelta = new Vector2(size, size);
            startPosition.z = instance.transform.position.z;
            instance.Transform.position = startPosition;
            instance.Init(resourceType, callback, parameters);
            instance.IsActive = true;
            instance.Move(targetPosition);
        }
        
        private void InitResource(Vector3 startPosition, Vector3 targetPosition, SpellCategory spellCategory, ResourceSpownParametersContainer parameters, string soundEvent, Action callback)
        {
            var instance = _queue.Count > 0 ? _queue.Dequeue() : InitNewResource();
            instance.SoundEvent = soundEvent;
            var size = UnityEngine.Random.Range(_minSize * DownscaleSizeFactor, _maxSize * DownscaleSizeFactor);
            instance.RectTransform.sizeDelta = new Vector2(size, size);
            startPosition.z = instance.transform.position.z;
            instance.Transform.position = startPosition;
            instance.Init(spellCategory, callback, parameters);
            instance.IsActive = true;
            instance.Move(targetPosition);
        }

        /// <summary>
        /// A new sprite is parented under the manager and subscribed to OnMoveEnd like the
        /// prewarmed ones. It is not queued here because the caller uses it at once.
        /// </summary>
        private FlyingResource InitNewResource()
        {
            var instance = Instantiate(_flyingResourcePrefab, Transform);
            instance.Transform.localScale = Vector3.one;
            instance.Transform.localPosition = Vector3.zero;
            instance.OnMoveEnd += OnResourceMoveAndHandler;
            return instance;
        }

        /// <summary>
        /// Finished sprites are never destroyed, so the pool grows to the largest number in flight
        /// at once.
        /// </summary>
        private void OnResourceMoveAndHandler(FlyingResource resourceObject)
        {
            resourceObject.IsActive = false;            
            _queue.Enqueue(resourceObject);
        }

        /// <summary>
        /// Settings for one resource type: its sounds and its containers chosen by payout size.
        /// </summary>
        [Serializable]
        private struct FlyingResourcesParams
        {
            public ResourceType ResourceType;
            [FMODUnity.EventRef]
            public string ResourceInitSound;
            [FMODUnity.EventRef]
            public string ResourceEndSound;
            public ResourceContainer[] ResourceContainer;
        }

        /// <summary>
        /// MinValue..MaxValue selects this container, which sets how many sprites are used, their
        /// size range and their group schedule.
        /// </summary>
        [Serializable]
        private struct ResourceContainer
        {
            public int MinValue;
            public int MaxValue;
            
            public int ElementsCount;
            public int MinSize;
            public int MaxSize;
                        
            [Space]
            public ResourceSpownParametersContainer[] Groups;
        }

        /// <summary>
        /// This class reads only Count, DelayForGroup and MaxRadius; the whole struct is passed on
        /// to FlyingResource.Init.
        /// </summary>
        [Serializable]
        public struct ResourceSpownParametersContainer
        {
            public int Count;
            public float DelayForGroup;
            
            public float MaxRadius;
            public float Min1;
            public float Max1;
            public float Min2;
            public float Max2;
            public float DelayTime;
            public float FirstTime;
            public float SecondTime;
            public AnimationCurve SpeedCurve;
            public float Smooth;
        }
    }
}

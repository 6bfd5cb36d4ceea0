/*
 * Shows the marketplace exchange state in one of three views: an in-progress timer with a radial
 * fill, a finished button that collects the exchanged resource, or an idle view that fades in.
 * Init stores the marketplace, subscribes to the exchange manager's OnExchangeStart and picks the
 * view from the manager's status. FixedUpdate counts down while exchanging and switches to the
 * finished view at zero. Collecting shows floating text and flying resources, finishes the
 * exchange, saves, and hides the icons at the end of the frame. All exchange data is read from
 * MapManager.MarketExchangePositionManager.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.UI;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class MarketPlaceExchangeTimeIcon : MonoBehaviour
    {
        [Header("Exchange in progress")]
        [SerializeField] private GameObject _exchangingInProgress;
        [SerializeField] private Image _exchangeInProgressRadialImage;
        [SerializeField] private Image _exchangeInProgressResourceImage;
        [SerializeField] private TextMeshProUGUI _exchangeInProgressTimer;
        
        [Header("Exchange finished")]
        [SerializeField] private GameObject _exchangeFinished;
        [SerializeField] private Button _exchangeFinishedButton;
        [SerializeField] private Image _exchangeFinishedButtonResourceImage;
        [SerializeField] private FloatingText _floatingTextPrefab;

        [Header("Idle")]
        [SerializeField] private GameObject _idle;
        private CanvasGroup _idleCanvasGroup;

        private MarketPlaceExchangeStatus _status;
        private MarketPlaceObject _marketPlace;
        private FloatingText _floatingText;
        /// <summary>
        /// Blocks repeated Collect calls; it is cleared only in WaitToClose after the icons are
        /// hidden.
        /// </summary>
        private bool _isCollectingResoruces;

        public void Init(MarketPlaceObject marketPlace)
        {
            _marketPlace = marketPlace;

            _isCollectingResoruces = false;

            // Paired with the removal in OnDisable; the handler is added only here, so after a
            // disable the icon hears OnExchangeStart again only once Init is called.
            MapManager.MarketExchangePositionManager.OnExchangeStart += OnExchangeStart;

            _exchangeFinishedButton.onClick.RemoveAllListeners();
            _exchangeFinishedButton.onClick.AddListener(Collect);

            _status = MapManager.MarketExchangePositionManager.GetStatus();

            gameObject.SetActive(true);
            switch (_status)
            {
                case MarketPlaceExchangeStatus.None:
                    HideIcons();
                    break;
                case MarketPlaceExchangeStatus.Exchanging:
                    SetExchangingView();
                    break;
                case MarketPlaceExchangeStatus.Finished:
                    SetFinishedView();
                    break;
                default:
                    // Any status other than the three handled values throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void Collect()
        {
            if (_isCollectingResoruces)
                return;

            _isCollectingResoruces = true;

            var currentExchangePosition = MapManager.MarketExchangePositionManager.GetCurrentExchangePositionInfo();
            // The reward is shown only when a position exists and the manager reports it finished,
            // but Close runs in either case and finishes the exchange.
            if (currentExchangePosition != null && MapManager.MarketExchangePositionManager.IsExchangingFinished())
            {
                ShowFloatingText(currentExchangePosition.To.Count);
                MonoSingleton<Welvalin.FlyingResources.FlyingResourcesManager>.Instance.Spawn(currentExchangePosition.To.Count,
                    currentExchangePosition.To.Resource, transform);
            }

            Close();
        }

        private void Awake()
        {
            // One floating text is instantiated per icon and reused on every collect;
            // ShowFloatingText re-inits and re-enables it.
            _floatingText = Instantiate(_floatingTextPrefab);
            _idleCanvasGroup = _idle.GetComponent<CanvasGroup>();
        }

        private void FixedUpdate()
        {
            if (_status != MarketPlaceExchangeStatus.Exchanging)
                return;

            var currentExchangeTimeLeft = MapManager.MarketExchangePositionManager.GetExchangeTimeLeft();
            if (currentExchangeTimeLeft > 0)
            {
                var currentExchangePosition = MapManager.MarketExchangePositionManager.GetCurrentExchangePositionInfo();

                // Fill is the remaining fraction, e.g. 30 s left of a 120 s exchange gives 0.25,
                // so the ring empties as time runs out.
                _exchangeInProgressRadialImage.fillAmount = (float) currentExchangeTimeLeft / currentExchangePosition.Time;
                _exchangeInProgressTimer.text = FormatSecondsToText(currentExchangeTimeLeft);
            }
            else
            {
                // At zero or below the status flips to Finished, so later frames return early and
                // SetFinishedView is called once here.
                _status = MarketPlaceExchangeStatus.Finished;
                SetFinishedView();
            }
        }

        private void OnDisable()
        {
            MapManager.MarketExchangePositionManager.OnExchangeStart -= OnExchangeStart;
        }

        private void ShowFloatingText(int resources)
        {
            // The completion callback hides the floating text so it can be reused.
            _floatingText.Init(
                startPosition: transform.position,
                text: resources.ToString(),
                () => _floatingText.gameObject.SetActive(false),
                isNumericText: true,
                distanceToCaneraFactor: 4.1f
            );
            _floatingText.gameObject.SetActive(true);
            _floatingText.Spawn();
        }

        private IEnumerator WaitToClose()
        {
            yield return new WaitForEndOfFrame();
            HideIcons();
            _isCollectingResoruces = false;
        }

        /// <summary>
        /// Splits seconds into mm:ss, e.g. 125 gives 2 minutes and 5 seconds, shown as 02:05; 100
        /// minutes or more print with more digits.
        /// </summary>
        private static string FormatSecondsToText(int seconds)
        {
            float minutes = Mathf.FloorToInt(seconds / 60f);
            int remainingSeconds = seconds - (60 * (int)minutes);
            return $"{minutes:00}:{remainingSeconds:00}";
        }

        private void OnExchangeStart()
        {
            _status = MarketPlaceExchangeStatus.Exchanging;
            SetExchangingView();
            // Saved right away so the started exchange persists.
            SaveManager.SaveAll();
        }

        private void SetExchangingView()
        {
            // Both this and SetFinishedView do nothing while the marketplace is not working,
            // leaving the previous view in place.
            if (!_marketPlace.IsWorking())
                return;

            var currentExchangePosition = MapManager.MarketExchangePositionManager.GetCurrentExchangePositionInfo();
            var currentExchangeTimeLeft = MapManager.MarketExchangePositionManager.GetExchangeTimeLeft();

            _exchangingInProgress.SetActive(true);
            _exchangeFinished.SetActive(false);
            _idle.SetActive(false);

            _exchangeInProgressRadialImage.fillAmount = (float) currentExchangeTimeLeft / currentExchangePosition.Time;
            _exchangeInProgressResourceImage.sprite =
                MonoSingleton<SpriteManager>.Instance.LoadSprite(currentExchangePosition.To.Resource);
            _exchangeInProgressTimer.text = FormatSecondsToText(currentExchangeTimeLeft);
        }

        private void SetFinishedView()
        {
            if (!_marketPlace.IsWorking())
                return;

            var currentExchangePosition = MapManager.MarketExchangePositionManager.GetCurrentExchangePositionInfo();

            _exchangingInProgress.SetActive(false);
            _exchangeFinished.SetActive(true);
            _idle.SetActive(false);

            _exchangeFinishedButtonResourceImage.sprite =
                MonoSingleton<SpriteManager>.Instance.LoadSprite(currentExchangePosition.To.Resource);
        }

        private void HideIcons()
        {
            _exchangingInProgress.SetActive(false);
            _exchangeFinished.SetActive(false);

            var marketPlacePositions = MapManager.MarketExchangePositionManager.GetAllMarketPlacePositions();

            // The idle view fades in when some position is paid with something other than a video
            // ad, or when the episode's marketplace video ad limit is not yet exceeded; otherwise
            // _idle is left as it was.
            var anyNonAdvPosition = marketPlacePositions.Any(position => position.From.Resource != Shared.Scripts.Enums.ResourceType.VideoAdv);
            var isVideoAdvLimitExceeded = AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(Welvalin.App.Advertising.EpisodeAdvPlacement.Marketplace);
                                               
            if (anyNonAdvPosition || !isVideoAdvLimitExceeded)
            {
                _idle.SetActive(true);
                _idleCanvasGroup.alpha = 0;
                _ = DOTween.To(() => _idleCanvasGroup.alpha, alpha => _idleCanvasGroup.alpha = alpha, 1, 2f);
            }
        }

        private void Close()
        {
            // Finishing and saving happen at once; only hiding the icons is deferred to
            // WaitToClose at the end of the frame.
            MapManager.MarketExchangePositionManager.FinishExchange();
            SaveManager.SaveAll();
            StartCoroutine(WaitToClose());
        }
    }
}

/*
 * Drives the map icon for MapManager.AdvChest: a button that opens the chest's reward interface, a
 * countdown text, and particles shown once the chest is ready. Start picks the initial view from
 * the chest's availability and remaining seconds. While _isTicking is set, UpdateTimer runs each
 * frame but rewrites the text only when the seconds change. When the chest is ready to open, it
 * switches to the free-resources label and particles. Collecting the chest restarts the countdown.
 */
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Models;
using static Welvalin.Shared.Scripts.Game;
using FMODUnity;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
	public class ChestIcon : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI _timer;
		[SerializeField] private Button _button;
		[SerializeField] private ParticleSystem _readyStateParticles;
		
		private ChestController _chestController;
		private AdvChestObject _chest;
		/// <summary>
		/// -1 means no value shown yet, so the next UpdateTimer does not skip its first write.
		/// </summary>
		private int _previousTimerValue;
		private bool _isTicking;
		
		private void Awake()
		{
			_previousTimerValue = -1;
			gameObject.SetActive(MapManager.CanDropResources());
		}

		private void Start()
		{
			_chest = MapManager.AdvChest;
			// OnEnable runs before Start while _chest is still null, so the first subscription is
			// made here; later enables and disables re-add and remove it.
			_chest.OnCollected += OnChestCollected;

			_button.gameObject.SetActive(_chest.IsAvalilable());
			if (_chest.IsAvalilable())
			{
				ShowButton();

				if (_chest.SecondsToChestReady() > 0)
				{
					ShowTimer();
					UpdateTimer();
					HideParticles();
				}
				else
				{
					HideTimer();
					ShowParticles();
				}
			}
			else
			{
				HideButton();
				HideTimer();
				HideParticles();
			}
		}

		private void OnEnable()
		{
			if (_chest != null)
				_chest.OnCollected += OnChestCollected;
		}

		private void OnDisable()
		{
			if (_chest != null)
				_chest.OnCollected -= OnChestCollected;
		}

		private void OnChestCollected()
		{
			_previousTimerValue = -1;
			
			// This call returns early while _isTicking is false; the text is then written by the
			// UpdateTimer inside ShowTimer.
			UpdateTimer();
			ShowTimer();
			HideParticles();
		}

		#region Button

		private void ShowButton()
		{
			if (!_button.gameObject.activeSelf)
				_button.gameObject.SetActive(true);

			// Listeners are cleared first so repeated ShowButton calls do not stack click
			// handlers.
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(
				() =>
				{
					RuntimeManager.PlayOneShot("event:/UI/button_press");
					_chest.OpenInterfaceForReward();
				});
		}

		private void HideButton()
		{
			if (_button.gameObject.activeSelf)
				_button.gameObject.SetActive(false);
		}

		#endregion

		#region Timer

		private void ShowTimer()
		{
			_isTicking = true;
			UpdateTimer();
		}

		private void HideTimer()
		{
			_isTicking = false;

			_timer.text = ScriptLocalization.Main.icon_free_resources;
		}

		#endregion

		#region ReadyState

		private void ShowParticles()
		{
			_readyStateParticles.gameObject.SetActive(true);
		}
		
		private void HideParticles()
		{
			_readyStateParticles.gameObject.SetActive(false);
		}

		#endregion

		#region Update

		private void Update()
		{
			UpdateTimer();
		}

		private void UpdateTimer()
		{
			if (_chest == null || !_isTicking || !_chest.IsAvalilable())
			{
				if (_chest == null) 
					Debug.LogError("Chest in chest icon is null");
				return;
			}

			var secondsToChestReady = _chest.SecondsToChestReady();
			if (secondsToChestReady == _previousTimerValue)
				return;

			_previousTimerValue = secondsToChestReady;

			_timer.text = BaseChestObject.FormatChestTimer(_previousTimerValue);

			if (_chest.IsReadyToOpen())
			{
				HideTimer();
				ShowParticles();
			}
		}

		#endregion
	}
}

/*
 * Drives the energy slot on the map. The button opens a purchase modal when energy is below the
 * cap and an info popup otherwise. The counter and timer views are set up from the
 * EnergyRecoveryController found in the scene, and a delayed animator trigger plays when the
 * player's energy is sped up.
 */
using Welvalin.Level.Balls.Scripts;
using Welvalin.Managers;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI.ResourceInfoPopup;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.Map.CookingSlots.Controllers
{
	public class EnergyRecoverySlotView : MonoBehaviour
	{
		#region Serialized members

		[SerializeField] 
		protected Transform ContextPopupAnchor;
		
		[SerializeField] 
		protected Button Button;

		[SerializeField] 
		private EnergyCounterView _energyCounterView;
        
		[SerializeField]
		private EnergyRecoveryTimerView _energyRecoveryTimerView;
		
		[SerializeField] 
		private Animator _speedUpAnimator;
		
		#endregion


		#region Private Properties

		/// <summary>
		/// The cached cameras and controller are looked up on first use, and again whenever Unity
		/// reports the cached object as destroyed.
		/// </summary>
		private Camera MainCamera
		{
			get
			{
				if (_mainCamera)
					return _mainCamera;
				
				return _mainCamera = Camera.main;
			}
		}
		
		private Camera UiCamera
		{
			get
			{
				if (_uiCamera)
					return _uiCamera;

				// Needs an active object tagged UICamera that has a Camera component.
				return _uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
			}
		}

		private EnergyRecoveryController EnergyRecoveryController
		{
			get
			{
				if (_energyRecoveryController)
					return _energyRecoveryController;

				return _energyRecoveryController = FindObjectOfType<EnergyRecoveryController>();
			}
		}
		
		#endregion


		#region Private Members

		
		private Camera _mainCamera;
		private Camera _uiCamera;
		private EnergyRecoveryController _energyRecoveryController;

		#endregion


		#region Lifecycle

		private void Start()
		{
			// Clearing first leaves OpenEnergyBuyWindow as the only click handler, including any
			// handler set in the Inspector.
			Button.onClick.RemoveAllListeners();
			Button.onClick.AddListener(OpenEnergyBuyWindow);
			
			_energyCounterView.Init();
			_energyRecoveryTimerView.Init(EnergyRecoveryController.EnergySlotModel);

			Player.OnEnergySpeedUp += OnEnergySpeedUp;
		}

		private void OnEnergySpeedUp(EnergyIncreaseType type)
		{
			// A video reward waits 0.8 seconds before the Speedup trigger; every other increase
			// type waits 0.2 seconds.
			float speedUpStartTime = type == EnergyIncreaseType.VideoReward ? 0.8f : 0.2f;
			CoroutineManager.RunWithDelay(()=>
			{
				_speedUpAnimator.SetTrigger("Speedup");
			}, speedUpStartTime);
		}

		private void OnDisable()
		{
			Player.OnEnergySpeedUp -= OnEnergySpeedUp;
		}

		#endregion


		#region Private methods

		private void OpenEnergyBuyWindow()
		{
			var energyCount = Player.GetEnergyCount();
			var maxEnergyCount = EnergyRecoveryController.EnergySlotModel.Settings.MaxAmount;
			if (energyCount < maxEnergyCount)
			{
				NoEnergyToStartModal.Show(EnergyRecoveryController.EnergySlotModel);
			}
			else
			{
				PopUpPanel popupTemplate = MonoSingleton<PanelsManager>.Instance.GetPanel(PopUpPanelType.EnergyInfo);
				if (popupTemplate == null)
					return;

				var popup = (EnergyPopupPanel) popupTemplate;
				// The anchor sits in the UI camera's world. Projecting it to the screen and back
				// through the main camera gives the matching point in the map's world for the
				// popup.
				var uiPoint = UiCamera.WorldToScreenPoint(ContextPopupAnchor.position);
				var worldPoint = MainCamera.ScreenToWorldPoint(uiPoint);

				popup.Init(worldPoint, gameObject);
			
				MonoSingleton<PanelsManager>.Instance.ShowPanel(popup);
			}
		}
		
		#endregion
	}
}

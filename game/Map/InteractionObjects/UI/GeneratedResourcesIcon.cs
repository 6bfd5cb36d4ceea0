/*
 * Shows a farm's generated resources as a fill bar with the resource's sprite and a button that
 * collects them. Init supplies the farm and the anchor transform that the other methods read.
 * Clicking spawns flying resources at the anchor, has the farm collect them and closes the icon.
 * While the icon is visible, FixedUpdate refreshes the fill until the farm reports full.
 */
using Welvalin.FlyingResources;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
	public class GeneratedResourcesIcon : MonoBehaviour
	{
		private Transform _farmResourcesAnchorTransform;
		
		[SerializeField] private Image _progressImage;
		[SerializeField] private Image _resourceImage;
		[SerializeField] private Button _button;
		
		private FarmObject _farmObject;
		private bool _isFull;
		
		public void Init(FarmObject farmObject, Transform farmTransform)
		{
			_farmResourcesAnchorTransform = farmTransform;
			_farmObject = farmObject;
			_resourceImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(farmObject.GetSettings().ResourceType);
			UpdateImageProgress();
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(CollectButtonClicked);
		}

		#region Visual

		public bool IsVisible => gameObject.activeSelf;

		public void Open()
		{
			UpdateImageProgress();
			
			gameObject.SetActive(true);
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}

		public void Toggle(bool open)
		{
			if (open)
			{
				if (!IsVisible)
					Open();
			}
			else
			{
				if (IsVisible)
					Close();
			}
		}

		#endregion

		#region EventHandlers

		public void CollectButtonClicked()
		{
			// The count is read before CollectGeneratedResources, so the flying resources show the
			// amount being collected.
			MonoSingleton<FlyingResourcesManager>.Instance.Spawn(
				_farmObject.GetGeneratedResourcesCount(),
				_farmObject.GetSettings().ResourceType,
				_farmResourcesAnchorTransform
			);
			_farmObject.CollectGeneratedResources();
			Close();
		}

		#endregion

		#region Progress image manipulations

		private void FixedUpdate()
		{
			if (_isFull)
				return;
			
			UpdateImageProgress();
		}

		/// <summary>
		/// Fill is count over capacity, e.g. 30 of 120 gives 0.25; the float cast keeps the
		/// division from truncating to 0. _isFull comes from the farm itself and pauses polling
		/// until Open recalculates it.
		/// </summary>
		private void UpdateImageProgress()
		{
			var generatedResourcesCount = _farmObject.GetGeneratedResourcesCount(); // current resources count in Farm
			// current resources count in Farm / maximal Farm capacity

			_progressImage.fillAmount = (float)generatedResourcesCount / _farmObject.GetSettings().Capacity;
			_isFull = _farmObject.IsFull();
		}

		#endregion
	}
}

/*
 * Receives events from a chest animation. The completion event tells the take-item panel that
 * opening has finished. The close event hides the chest and runs the callback set earlier through
 * SetOnCloseCallback.
 */
namespace Welvalin.UI.GetShopItemPanel
{
	using System;
	using RuntimeManager = FMODUnity.RuntimeManager;
	using Shop.Enums;
	using UnityEngine;

	public class ChestAnimatorController : MonoBehaviour 
	{
		[SerializeField] private TakeShopItemPanel _takeShopItemPanel;
		[SerializeField] private ChestType _chestType;

		public const string AnimatorCloseTriggerName = "Close";

		private Action _onCloseCallback;
		
		public void OnChestAnimationCompleted()
		{
			_takeShopItemPanel.OnOpened();
		}

		public void OnClose()
		{
			gameObject.SetActive(false);
			// The callback is not cleared after it runs, so a later close invokes it again unless
			// it has been replaced.
			_onCloseCallback?.Invoke();
		}

		public void SetOnCloseCallback(Action onClose)
		{
			_onCloseCallback = onClose;
		}
	}
}

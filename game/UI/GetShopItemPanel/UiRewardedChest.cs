/*
 * Shows or hides a reward chest and closes it by firing the Animator's Close trigger after handing
 * an optional callback to the chest animator controller.
 */
using System;
using FMODUnity;
using Welvalin.UI.Shop.Enums;
using UnityEngine;

namespace Welvalin.UI.GetShopItemPanel
{
    public class UiRewardedChest : MonoBehaviour
    {
        public ChestType ChestType;

        [EventRef]
        public string SoundEvent;

        [SerializeField] private Animator _animator;
        [SerializeField] private ChestAnimatorController _chestAnimatorController;


        public void Show(bool isShown)
        {
            gameObject.SetActive(isShown);
        }

        public void Close(Action onCloseCallback = null)
        {
            // Handed over before the trigger fires, so the callback is in place when closing
            // starts.
            _chestAnimatorController.SetOnCloseCallback(onCloseCallback);
            _animator.SetTrigger("Close");
        }
    }
}

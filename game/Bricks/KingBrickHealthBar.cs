/*
 * Boss health bar whose fill image glides toward the current health fraction instead of jumping
 * there. SetValue records the new health and starts the animation. Update then moves the fill at
 * Speed per second until it is within 0.01 of the target. The bar appears only after
 * SetCanBeOpened has been called; Awake resets that permission and sets the fill to full.
 */
using System;
using Welvalin.Arkanoid.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Bricks
{
    public sealed class KingBrickHealthBar : BrickHealthBar, IGamePhasePanelItem
    {
        [SerializeField] private Image _scoreImage;

        [SerializeField] private Transform _container;

        private float _targetValue;

        #region Properties

        public bool CanBeOpened { get; private set; }

        public void SetCanBeOpened()
        {
            CanBeOpened = true;
        }

        #endregion

        #region IGamePhasePanelItem

        public void Open()
        {
            if (CanBeOpened)
                _container.gameObject.SetActive(true);
        }

        public void Close()
        {
            _container.gameObject.SetActive(false);
        }

        #endregion

        #region Brick

        internal override void SetValue(int prevHealth, int currentHealth)
        {
            _targetValue = currentHealth;
            IsMove = true;
        }

        #endregion


        protected override void UpdateFill(int currentHp)
        {
        }

        #region MonoBehaviour

        private void Awake()
        {
            CanBeOpened = false;
            _scoreImage.fillAmount = 1;
        }

        protected override void Update()
        {
            if (!IsMove)
                return;

            // Example: with StartHealthCount 20 and a target of 15, the fill heads for 0.75.
            float val = _targetValue / StartHealthCount;
            _scoreImage.fillAmount = Mathf.MoveTowards(_scoreImage.fillAmount, val, Speed * Time.deltaTime);

            if (Math.Abs(_scoreImage.fillAmount - val) < 0.01f)
                IsMove = false;
        }

        #endregion
    }
}

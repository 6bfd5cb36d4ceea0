/*
 * Shows a panel with the remaining ball count, either as one icon per ball or as a single icon
 * with a number. Initialize must run before Show or Hide. It picks the content style, rebuilds the
 * layout and places the panel left by its own width. Show slides the panel in with DOTween and
 * updates the content when the slide completes; a repeated Show while shown updates the content at
 * once. Hide slides the panel back out.
 */
using System.Collections.Generic;
using DG.Tweening;
using Welvalin.Arkanoid.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Assets.Scripts.Arkanoid.UI
{
    public class BallsCountPanel : MonoBehaviour
    {
        [SerializeField]
        private BallsCountPanelElement _ballPrototype;

        [SerializeField]
        private RectTransform _emptySpace;

        [SerializeField]
        private TextMeshProUGUI _textNumber;

        private RectTransform _rectTransform;
        private IBallsPanelContent _ballsContent;

        public bool Showed { get; private set; }

        public void Initialize(int ballsCount, bool graphicalBallCount)
        {
            _rectTransform = GetComponent<RectTransform>();

            if (graphicalBallCount)
            {
                _ballsContent = new GraphicBallContent(_ballPrototype, transform);
                _textNumber.gameObject.SetActive(false);
            }
            else
            {
                _ballsContent = new NumberBallContent(_ballPrototype, transform, _textNumber);
            }

            _ballsContent.Initialize(ballsCount);

            // The layout is rebuilt first so rect.width reflects the freshly added icons before
            // the panel is positioned by it.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTransform);
            transform.position = new Vector3(-_rectTransform.rect.width, transform.position.y, transform.position.z);
        }

        public void Show(int currentBallsCount)
        {
            if (Showed)
            {
                OnShowed(currentBallsCount);
                return;
            }

            Showed = true;

            // Finishes any running tween on the panel before the slide-in starts.
            _rectTransform.DOKill(true);
            // Target anchor x is half the panel width minus the empty space width; for example,
            // width 400 and empty space 120 give 80.
            _rectTransform.DOAnchorPosX(_rectTransform.rect.width / 2 - _emptySpace.rect.width, 0.7f).SetEase(Ease.InOutExpo).OnComplete(() =>
            {
                OnShowed(currentBallsCount);
            });
        }

        private void OnShowed(int currentBallsCount)
        {
            _ballsContent.OnShowed(currentBallsCount);
        }

        public void Hide()
        {
            Showed = false;
            _rectTransform.DOAnchorPosX(-_rectTransform.rect.width, 1).SetEase(Ease.OutExpo);
        }

        private interface IBallsPanelContent
        {
            void Initialize(int ballsCount);
            void OnShowed(int currentBallsCount);
        }

        /// <summary>
        /// One element per ball; all start full, and one is emptied each time a ball is used.
        /// </summary>
        private class GraphicBallContent : IBallsPanelContent
        {
            private readonly BallsCountPanelElement _ballPrototype;
            private readonly Transform _parentTransform;
            private readonly List<BallsCountPanelElement> _balls = new List<BallsCountPanelElement>();

            public GraphicBallContent(BallsCountPanelElement ballPrototype, Transform parentTransform)
            {
                _ballPrototype = ballPrototype;
                _parentTransform = parentTransform;
            }

            public void Initialize(int ballsCount)
            {
                for (var i = 0; i < ballsCount; i++)
                {
                    var ball = Object.Instantiate(_ballPrototype);
                    ball.transform.SetParent(_parentTransform, false);
                    _balls.Add(ball);
                }
            }

            /// <summary>
            /// If the icon at index currentBallsCount is still full, it is emptied; otherwise any
            /// empty icons below that index are refilled. For example, with 5 icons and 3 balls
            /// left, icon 3 goes empty; counts at or above the icon count change nothing.
            /// </summary>
            public void OnShowed(int currentBallsCount)
            {
                if (currentBallsCount >= _balls.Count)
                {
                    return;
                }

                var isEmpty = !_balls[currentBallsCount].IsEmpty;

                if (isEmpty)
                {
                    _balls[currentBallsCount].Toggle();
                    return;
                }

                for (var i = 0; i < currentBallsCount; i++)
                {
                    if (_balls[i].IsEmpty)
                    {
                        _balls[i].Toggle();
                    }
                }
            }
        }

        /// <summary>
        /// Uses a single icon with the count shown as text beside it.
        /// </summary>
        private class NumberBallContent : IBallsPanelContent
        {
            [SerializeField]
            private TextMeshProUGUI _textNumber;
    
            private BallsCountPanelElement _ballPrototype;
            private Transform _parentTransform;

            public NumberBallContent(BallsCountPanelElement ballPrototype, Transform parentTransform, TextMeshProUGUI textNumber)
            {
                _ballPrototype = ballPrototype;
                _parentTransform = parentTransform;
                _textNumber = textNumber;
                _textNumber.gameObject.SetActive(true);
                _textNumber.text = string.Empty;
            }

            /// <summary>
            /// The count is ignored; the text is moved to the last sibling so the layout places it
            /// after the icon.
            /// </summary>
            public void Initialize(int ballsCount)
            {
                var ball = Object.Instantiate(_ballPrototype);
                ball.transform.SetParent(_parentTransform, false);
                _textNumber.transform.SetAsLastSibling();
            }

            public void OnShowed(int currentBallsCount)
            {
                _textNumber.text = currentBallsCount.ToString();
            }
        }
    }
}

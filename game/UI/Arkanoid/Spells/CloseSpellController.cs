/*
 * Popup shown next to a locked spell button, with a four-state cycle: Closed, Opening, Opened,
 * Closing. Show positions the popup and starts it. OnOpening, OnOpened, OnClosing and OnClosed
 * advance the state, each accepted only from the state before it. A touch outside the GUI while
 * the popup is opened closes it at once.
 */
using Lean.Touch;
using TMPro;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class CloseSpellController : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private TextMeshProUGUI _description;

        [SerializeField]
        private RectTransform _rectTransform;

        private readonly int _showTrigger = Animator.StringToHash("Open");
        private readonly int _closeTrigger = Animator.StringToHash("Close");

        private string _text;
        private State _state = State.Closed;
        private GameObject _opener;

        public bool IsOpened => _state != State.Closed;

        public void Show(GameObject go, string text)
        {
            // Repeated Show from the same button toggles: an opened popup plays its close
            // animation and an opening one closes at once. A different button closes the current
            // popup at once so it can reopen for the new one.
            if (_opener == go)
            {
                switch (_state)
                {
                    case State.Opened:
                        Close();
                        return;

                    case State.Opening:
                        CloseImmediate();
                        return;
                }
            }
            else
            {
                CloseImmediate();
            }

            // A popup still Closing from the same button ignores the new Show.
            if (_state != State.Closed)
            {
                return;
            }

            var uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();

            // Viewport coordinates run from 0 to 1, which fits anchors directly, so equal min and
            // max anchors pin the popup over the button.
            var canvasCoordinates = uiCamera.WorldToViewportPoint(go.transform.position);

            _rectTransform.anchorMax = canvasCoordinates;
            _rectTransform.anchorMin = canvasCoordinates;

            _opener = go;
            _text = text;
            _description.text = _text;
            gameObject.SetActive(true);
            _animator.SetTrigger(_showTrigger);
        }

        public void OnOpening()
        {
            if (_state != State.Closed)
            {
                return;
            }

            _state = State.Opening;
        }

        public void OnOpened()
        {
            if (_state != State.Opening)
            {
                return;
            }

            _state = State.Opened;

            // The touch handler is attached only while Opened and removed by CloseImmediate.
            LeanTouch.OnFingerDown += OnFingerDown;
        }

        public void OnClosing()
        {
            if (_state != State.Opened)
            {
                return;
            }

            _state = State.Closing;
        }

        public void OnClosed()
        {
            if (_state != State.Closing)
            {
                return;
            }

            CloseImmediate();
        }

        private void CloseImmediate()
        {
            LeanTouch.OnFingerDown -= OnFingerDown;
            _state = State.Closed;
            gameObject.SetActive(false);
        }
        
        private void OnFingerDown(LeanFinger finger)
        {
            // Touches over GUI are ignored, so a tap on the spell button goes through Show's
            // toggle instead.
            if (_state == State.Closed || finger.IsOverGui)
            {
                return;
            }

            _state = State.Closing;

            CloseImmediate();
        }

        private void Close()
        {
            _animator.SetTrigger(_closeTrigger);
        }

        private enum State
        {
            Opening,
            Opened,
            Closing,
            Closed
        }
    }
}

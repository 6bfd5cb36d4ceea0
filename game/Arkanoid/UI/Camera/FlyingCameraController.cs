/*
 * Drives the level intro camera. Start places it at the cave view and picks an animator controller
 * by screen aspect. FlyFromCave and FlyToCave re-enable the animator and fire their triggers.
 * FlyToCaveAnimationFinished invokes the callback stored by the last FlyToCave. ShowBricks makes
 * bricks and walls appear, announces level entry and raises OnCameraReady, then half a second
 * later marks bricks ready, starts level messages and stops the animator. FlyingCameraTrigger
 * plays the appearance animation of bricks its collider touches.
 */
using System;
using Welvalin.Bricks;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Shared.Library;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Arkanoid.UI.Camera
{
    [RequireComponent(typeof(Animator))]
    public class FlyingCameraController : MonoBehaviour
    {
        private const string FlyTrigger = "Fly";
        private const string FlyToCaveTrigger = "FlyToCave";
        private const string OpenTrigger = "Open";

        [SerializeField]
        private FlyingCameraTrigger _flyingCameraTrigger;

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private RuntimeAnimatorController _defaultAnimationController;

        [SerializeField]
        private RuntimeAnimatorController _narrowScreenAnimationController;
        
        [SerializeField]
        private Vector3 _caveViewPosition = new Vector3(1.91f, 7.61f, 37.39f);

        [SerializeField]
        private Vector3 _caveViewRotation = new Vector3(23.8f, 0, 0);

        [SerializeField]
        private float _orthographicSize = 8f;

        public QAction OnCameraReady = new QAction();

        private Level _level;
        private UnityEngine.Camera _camera;

        private Level Level => _level ?? (_level = FindObjectOfType<Level>());
        private UnityEngine.Camera Cam => _camera ?? (_camera = GetComponent<UnityEngine.Camera>());

	    /// <summary>
	    /// Replaced on every FlyToCave call, so only the latest caller is notified.
	    /// </summary>
	    private Action _onFlyToCaveFinished;

        private void Start()
        {
            SetCameraToCave();
        }

	    public void FlyFromCave()
	    {
		    _animator.enabled = true;
		    _animator.SetTrigger(FlyTrigger);
	    }

	    public void FlyToCave(Action onFlyToCaveFinished = null)
	    {
			_onFlyToCaveFinished = onFlyToCaveFinished;
		    _animator.enabled = true;
		    _animator.SetTrigger(FlyToCaveTrigger);
	    }

	    public void FlyToCaveAnimationFinished()
	    {
		    _onFlyToCaveFinished?.Invoke();
	    }

        private void SetCameraToCave()
        {
            // Screens at or narrower than 5:9 (about 0.556) get the narrow controller; 1080x2160
            // gives 0.5 and is narrow, while 1080x1920 gives 0.5625 and uses the default.
            var aspect = (float) Screen.width / Screen.height;

            _animator.runtimeAnimatorController = aspect <= 5f / 9 ? _narrowScreenAnimationController : _defaultAnimationController;

            transform.localPosition = _caveViewPosition;
            transform.localRotation = Quaternion.Euler(_caveViewRotation);
            Cam.orthographicSize = _orthographicSize;
        }

        private void ShowBricks()
        {
            _animator.SetTrigger(OpenTrigger);
            OpenAllBricks();
            OpenAllWalls();
            _flyingCameraTrigger.gameObject.SetActive(false);
		      
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new EnterToLevelMessage(SceneManager.CurrentLevelId));
            OnCameraReady.Invoke();

            // Brick readiness and level messages wait for the coroutine, so they run after bricks
            // have been told to appear.
            StartCoroutine(WaitForBrickAnimations());
        }

        private System.Collections.IEnumerator WaitForBrickAnimations()
        {
            yield return new WaitForSeconds(0.5f);
            foreach (var brick in Level.GetBricks())
            {
                brick.SetReady();
            }
            Level.LevelMessagesManager.Run();
            // Disabling the animator stops it from driving the camera transform; the Fly methods
            // turn it back on.
            _animator.enabled = false;
        }

       

        private void OpenAllBricks()
        {
            foreach (var brick in Level.GetBricks())
            {
                brick.Appearance();
            }
        }


        private void OpenAllWalls()
        {
            var walls = FindObjectsOfType<ProtectiveWall>();
            foreach (var wall in walls)
            {
                wall.PlayAppearanceAnimation();
            }
        }
    }

    /// <summary>
    /// Only colliders tagged "Brick" whose parent Brick has an animator trigger the appearance
    /// animation.
    /// </summary>
    public class FlyingCameraTrigger : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Brick"))
            {
                return;
            }

            var brick = other.GetComponentInParent<Brick>();
            if (brick != null && brick.BrickAnimator != null)
            {
                brick.Appearance();
            }
        }
    }
}

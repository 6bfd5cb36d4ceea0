/*
 * Runs the touch-driven slingshot. Once a ball is picked during the SelectBall phase, it shows the
 * slingshot and lets one finger drag the holder within a radius of the aim point. While dragging,
 * it draws an aim line to the first obstacle plus a short reflected tail. On release it either
 * cancels, when the finger ends beyond the aim along z, or hands the launch to BallController.
 * _finger and _catchTouch decide which touches count. After a release, Update swings the holder
 * back toward the aim and then hides the rig. One FMOD event instance, created in Start and
 * released in OnDestroy, gets parameters that signal drag start, cancel and launch.
 */
using DG.Tweening;
using Lean.Touch;
using Welvalin.Arkanoid.UI;
using Welvalin.Balls.Enums;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Arkanoid
{
    public class SlingshotController : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer _lineRendererMain;
    
        [SerializeField]
        private LineRenderer _lineRendererTail;

        [SerializeField]
        private SlingshotRopePositioner _leftRopePositioner;

        [SerializeField]
        private SlingshotRopePositioner _rightRopePositioner;
    
        [SerializeField]
        private Transform _base;

        [SerializeField]
        private Transform _holder;

        [SerializeField]
        private Transform _aim;

        [SerializeField]
        private AnimationCurve _holderCurve;

        [SerializeField]
        private float _holderSpeed;
    
        [SerializeField]
        private float _maxRadius;

        [SerializeField]
        private Transform _ball;

        [SerializeField]
        private SpriteRenderer _ballSpriteRenderer;

        [SerializeField]
        private Sprite _simpleBallSprite;

        [SerializeField]
        private Sprite _fireBallSprite;

        [SerializeField]
        private Animator _holderAnimator;

        /// <summary>
        /// Captured in Awake; its Y is the fixed height the holder keeps while dragged, and its
        /// position is where SetToDefaultPosition puts the holder back.
        /// </summary>
        private Vector3 _holderStartPosition;
        private BallController _ballController;

        [SerializeField] [FMODUnity.EventRef] private string _musicEvent;

        private BallCategory _selectedBall = BallCategory.None;
        private Transform _ballTransform;

        /// <summary>
        /// Set by TouchUp and cleared by Update once the holder's return swing reaches its end.
        /// </summary>
        private bool _startHolderAnimation;

        /// <summary>
        /// Release point at holder height; it is the start of the return swing in Update.
        /// </summary>
        private Vector3 _touchUpHit;
        private float _holderAnimationStartTime;
        private float _distance;
        /// <summary>
        /// Input gate: true only between Show and a launch or Hide, so touches are ignored while no
        /// ball is ready.
        /// </summary>
        private bool _catchTouch;
        /// <summary>
        /// The finger that began the current drag; move and up events from any other finger are
        /// ignored, and LateUpdate does nothing while it is null.
        /// </summary>
        private LeanFinger _finger;

        private const string MusicOnStart = "OnStart";
        private FMOD.Studio.EventInstance _musicEv;
        private EarthshakeSpell _earthshakeSpell;
        private Level _level;

        private const string MosicOnCancel = "OnCancel";

        private const string HolderAnimatorBallTypeParam = "BallType";

        [SerializeField] [FMODUnity.EventRef] private string _simpleBallSetSound;
        [SerializeField] [FMODUnity.EventRef] private string _fireBallSetSound;

        private const float CursorWidth = 5f;
        private const float CursorAnimateSpeed = 3f;

        private Vector3 _cursorVector;
        /// <summary>
        /// End of the main aim segment, either where the sphere cast hit or 80 units along the aim
        /// direction; UpdateRopePositions also reads it to pick the ball's sorting order.
        /// </summary>
        private Vector3 _obstaclePoint;

        /// <summary>
        /// After PaintCursor finishes, this holds the world-space end point of the reflected tail,
        /// not a direction.
        /// </summary>
        private Vector3 _reflectionVector;
        private const float ReflectionTailLength = 8;

        private const int BallSpriteRendererUnderSlingshot = 6;
        private const int BallSpriteRendererAboveSlingshot = 11;

        /// <summary>
        /// Found once with FindObjectOfType and cached; while no Level exists, every access
        /// searches again.
        /// </summary>
        private Level Level
        {
            get
            {
                if (_level != null)
                {
                    return _level;
                }

                return _level = FindObjectOfType<Level>();
            }
        }

        private BallController BallController
        {
            get
            {
                if (_ballController != null)
                {
                    return _ballController;
                }

                return _ballController = FindObjectOfType<BallController>();
            }
        }

        private EarthshakeSpell EarthshakeSpell
        {
            get
            {
                if (_earthshakeSpell != null)
                {
                    return _earthshakeSpell;
                }

                return _earthshakeSpell = FindObjectOfType<EarthshakeSpell>();
            }
        }

        private void Awake()
        {
            _holderStartPosition = _holder.transform.position;
            _catchTouch = false;
        }

        /// <summary>
        /// The Level and BallController properties resolve here, so both objects must already exist
        /// in the scene when this component is enabled.
        /// </summary>
        private void OnEnable()
        {
            LeanTouch.OnFingerDown += TouchDown;
            LeanTouch.OnFingerSet += TouchMove;
            LeanTouch.OnFingerUp += TouchUp;
            BallController.OnBallSelected += BallSelected;
            Level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
        }

        void Start()
        {
            // The slingshot starts hidden and only appears when BallSelected runs during the
            // SelectBall phase.
            Hide();
            _musicEv = FMODUnity.RuntimeManager.CreateInstance(_musicEvent);
        }

        /// <summary>
        /// Tiles the line texture once per CursorWidth units of length and scrolls it over time;
        /// for example, a 20-unit main segment gets a texture scale of 20 / 5 = 4, and the offset
        /// moves by 3 per second.
        /// </summary>
        private void LateUpdate()
        {
            if (_finger == null)
            {
                return;
            }

            _lineRendererMain.material.mainTextureScale = new Vector2(Vector3.Distance(_aim.position, _obstaclePoint) / CursorWidth, 1);
            _lineRendererTail.material.mainTextureScale = new Vector2(Vector3.Distance(_obstaclePoint, _reflectionVector) / CursorWidth, 1);

            float offset = Time.time * CursorAnimateSpeed;
    
            _lineRendererMain.material.mainTextureOffset = new Vector2(-offset, 0);
            _lineRendererTail.material.mainTextureOffset = new Vector2(-offset, 0);
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerDown -= TouchDown;
            LeanTouch.OnFingerSet -= TouchMove;
            LeanTouch.OnFingerUp -= TouchUp;
            BallController.OnBallSelected -= BallSelected;
            Level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;
        }

        private void OnDestroy()
        {
            _musicEv.release();
        }

        private void PlayHolderAnimation(BallCategory ballCategory)
        {
            _holderAnimator.SetInteger(HolderAnimatorBallTypeParam, (int)ballCategory);
        }

        private void Show()
        {
            SetToDefaultPosition();

            _catchTouch = true;
        }

        /// <summary>
        /// Clearing _finger here also stops the texture animation in LateUpdate and makes TouchMove
        /// and TouchUp ignore the old finger.
        /// </summary>
        private void Hide()
        {
            _base.gameObject.SetActive(false);
            _leftRopePositioner.gameObject.SetActive(false);
            _rightRopePositioner.gameObject.SetActive(false);
            _holder.gameObject.SetActive(false);
            _ball.gameObject.SetActive(false);

            _catchTouch = false;

            _lineRendererMain.positionCount = 0;
            _lineRendererTail.positionCount = 0;

            _finger = null;
        }

        /// <summary>
        /// The touch hit is flattened onto the aim's height so the cursor is computed in the aim's
        /// horizontal plane.
        /// </summary>
        private void DrawDots(LeanFinger finger)
        {
            if (!IsHitRaycasted(finger.GetRay(), out var hit))
            {
                return;
            }

            var point = new Vector3(hit.point.x, _aim.position.y, hit.point.z);
            PaintCursor(point);
        }

        private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
        {
            switch (levelPhase)
            {
                case LevelPhase.Win:
                case LevelPhase.Loose:
                    Hide();
                    break;
            }
        }

        /// <summary>
        /// Sprite and sound follow the chosen category; the slingshot is shown and the holder
        /// animation is switched only while the level is in the SelectBall phase.
        /// </summary>
        private void BallSelected(BallCategory ballCategory, Vector3 startPoint)
        {
            _selectedBall = ballCategory;

            switch (ballCategory)
            {
                case BallCategory.Simple:
                    FMODUnity.RuntimeManager.PlayOneShot(_simpleBallSetSound);
                    _ballSpriteRenderer.sprite = _simpleBallSprite;
                    break;
                
                case BallCategory.Fire:
                    FMODUnity.RuntimeManager.PlayOneShot(_fireBallSetSound);
                    _ballSpriteRenderer.sprite = _fireBallSprite;
                    break;
            }

            if (_level.LevelPhase == LevelPhase.SelectBall)
            {
                Show();
                
                PlayHolderAnimation(ballCategory);
            }
        }
        
        /// <summary>
        /// The aim direction is from the drag point toward the aim, opposite to the pull; for
        /// example, aim (0,1,0) and point (0,1,-5) give (0,0,5), so the cursor points forward along
        /// +z.
        /// </summary>
        private void PaintCursor(Vector3 point)
        {
            if (_selectedBall == BallCategory.None)
            {
                return;
            }
            
            _lineRendererMain.positionCount = 2;
            _lineRendererTail.positionCount = 2;
            _lineRendererMain.SetPosition(0, _aim.position);
            _cursorVector = _aim.position - point;
      
            
            // Fog colliders and the Ignore Raycast layer are excluded so the aim line stops only
            // on other geometry.
            var layerMask = ~(TouchHelper.LayerMaskByName("FogCollider") | TouchHelper.LayerMaskByName("Ignore Raycast"));

            // The cast uses a sphere of radius 1.03 over at most 80 units, so the line stops where
            // a body of that thickness would first touch something, not where a thin ray would.
            if (Physics.SphereCast(_aim.position, 1.03f, _cursorVector, out var hit, 80.0f, layerMask))
            {
                _obstaclePoint = hit.point;
            }
            else
            {
                _obstaclePoint = _aim.position + _cursorVector.normalized * 80;
            }
            
            _lineRendererMain.SetPosition(1, _obstaclePoint);
            _lineRendererTail.SetPosition(0, _obstaclePoint);
            
            // Mirrors the incoming segment about the surface normal, flattens it to the XZ plane,
            // scales it to 8 units and offsets it from the obstacle point to get the tail's end.
            _reflectionVector = Vector3.Reflect(_obstaclePoint - _aim.position, hit.normal);
            _reflectionVector.y = 0;
            _reflectionVector = _reflectionVector.normalized * ReflectionTailLength;
            
            _reflectionVector += _obstaclePoint;
            
            _lineRendererTail.SetPosition(1, _reflectionVector);

            // The line objects are stretched along z by their segment lengths, matching the
            // texture tiling set in LateUpdate.
            _lineRendererMain.gameObject.transform.localScale = new Vector3(1f, 1f, Vector3.Distance(_aim.position, _obstaclePoint));
            _lineRendererTail.gameObject.transform.localScale = new Vector3(1f, 1f, Vector3.Distance(_obstaclePoint, _reflectionVector));
        }

        /// <summary>
        /// Starts a drag only when the game is not paused, the slingshot accepts input, the finger
        /// is not over GUI, the earthshake spell is off, no dialog is open and the touch ray hits
        /// the Raycast layer.
        /// </summary>
        private void TouchDown(LeanFinger finger)
        {
            if (Level.Paused)
            {
                return;
            }
            
            if (!_catchTouch || finger.IsOverGui || EarthshakeSpell.IsSpellEnabled || MonoSingleton<DialogsController>.Instance.HasOpenDialogs())
            {
                return;
            }

            if (!IsHitRaycasted(finger.GetRay(), out var hit))
            {
                return;
            }

            _finger = finger;
            UpdatePosition(hit.point);
            DrawDots(_finger);
            HidePanels();

            // Both parameters are reset to 0 for a fresh pull, and a sound that is still playing
            // is stopped at once and restarted so it always begins from the start.
            _musicEv.setParameterValue(MusicOnStart, 0f);
            _musicEv.setParameterValue(MosicOnCancel, 0);
                
            FMOD.Studio.PLAYBACK_STATE playbackstate;
            _musicEv.getPlaybackState(out playbackstate);
        
            if (playbackstate != FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                _musicEv.start();
            }
            else
            {
                _musicEv.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                _musicEv.start();
            }
        }

        private void TouchMove(LeanFinger finger)
        {
            // Only the tracked finger is followed, and only on frames where it actually moved on
            // screen.
            if (_finger != finger || _finger.ScreenDelta == Vector2.zero || finger.IsOverGui || Level.Paused || !_catchTouch || EarthshakeSpell.IsSpellEnabled)
            {
                return;
            }

            if (!IsHitRaycasted(finger.GetRay(), out var hit))
            {
                return;
            }
            
            UpdatePosition(hit.point);
             
            DrawDots(finger);
            HidePanels();
        }

        /// <summary>
        /// Clears the aim line, reactivates the rig, shows the ball only if a category is selected,
        /// and puts the holder back at its start position.
        /// </summary>
        private void SetToDefaultPosition()
        {
            _lineRendererMain.positionCount = 0;
            _lineRendererTail.positionCount = 0;
            _lineRendererMain.startWidth = CursorWidth;
            _lineRendererMain.endWidth = CursorWidth;
            _lineRendererTail.startWidth = CursorWidth;
            _lineRendererTail.endWidth = CursorWidth;

            _base.gameObject.SetActive(true);
            _leftRopePositioner.gameObject.SetActive(true);
            _rightRopePositioner.gameObject.SetActive(true);
            _holder.gameObject.SetActive(true);
            _ball.gameObject.SetActive(_selectedBall != BallCategory.None);
		
            UpdateSlingshotPosition(_holderStartPosition);
            
            _ballSpriteRenderer.sortingOrder = BallSpriteRendererUnderSlingshot;
        }

        
        /// <summary>
        /// Only the finger that started the drag can release the shot.
        /// </summary>
        private void TouchUp(LeanFinger finger)
        {
            if (Level.Paused || !_catchTouch || _finger != finger || EarthshakeSpell.IsSpellEnabled)
            {
                return;
            }

            if (!IsHitRaycasted(finger.GetRay(), out var hit))
            {
                return;
            }

            HidePanels();

            var hitPoint = ClampHitPoint(hit.point);
            // Both points are forced to y = 1 so the launch direction lies in the horizontal
            // plane.
            hitPoint.y = 1;
            var aimPosition = _aim.position;
            aimPosition.y = 1;

            // A release beyond the aim along z counts as a wrong launch. The rig is reset and the
            // cancel parameter is set, the ball panel reopens and a tutorial message is queued.
            // _catchTouch stays true, so a new drag can start at once.
            if (hit.point.z > _aim.position.z)
            {
                SetToDefaultPosition();

                _musicEv.setParameterValue(MusicOnStart, 0f);
                _musicEv.setParameterValue(MosicOnCancel, 1);
                _finger = null;
                BallController.OpenPanel();

                
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new WrongBallLaunchMessage());
                return;
            }
		
            if (_selectedBall != BallCategory.None)
            {
                Hide();
			
                // The direction runs from the clamped release point to the aim; for example, aim
                // (0,1,0) and release (2,1,-4) give (-2,0,4).
                BallController.LaunchBallFromSlingshot(aimPosition - hitPoint, hitPoint);
			
                _ball.gameObject.SetActive(false);	
            }
        
            // Prepares the holder's return swing from the release point toward the aim and stops
            // accepting touches until the next Show.
            _touchUpHit = new Vector3(hitPoint.x,  _holder.position.y, hitPoint.z);
            _holderAnimationStartTime = Time.time;
            _startHolderAnimation = true;
            _distance = Vector3.Distance(_touchUpHit, _aim.position);
            _catchTouch = false;
            _finger = null;

            _musicEv.setParameterValue(MusicOnStart, 1f);
            _musicEv.setParameterValue(MosicOnCancel, 0f);
        }

        private void Update()
        {
            if (!_startHolderAnimation)
            {
                return;
            }
        
            // Progress is elapsed time over distance / speed, scaled by 0.95; for example,
            // distance 6 and speed 12 give 0.5 s, so progress reaches 1 after about 0.526 s.
            var position = ((Time.time - _holderAnimationStartTime) / (_distance / _holderSpeed)) * 0.95f;
            
            // The curve value picks the point on an unclamped slerp, so values above 1 carry the
            // holder past the aim.
            _holder.position = Vector3.SlerpUnclamped(_touchUpHit, _aim.position, _holderCurve.Evaluate(position));
            UpdateRopePositions();

            if (position >= 1)
            {
                _startHolderAnimation = false;
                Hide();
            }
        }

        /// <summary>
        /// Closes the ball selection panel once a ball is chosen and the user starts or keeps
        /// dragging.
        /// </summary>
        private void HidePanels()
        {
            if (_selectedBall == BallCategory.None || !BallController.IsOpened)
            {
                return;
            }
            
            BallController.ClosePanel();
        }

        private void UpdateSlingshotPosition(Vector3 hit)
        {
            _holder.transform.position = new Vector3(hit.x, _holderStartPosition.y, hit.z);
            UpdateRopePositions();
        }

        private void UpdatePosition(Vector3 hit)
        {
            hit = ClampHitPoint(hit);
            UpdateSlingshotPosition(hit);
        }

        /// <summary>
        /// Keeps the point within _maxRadius of the aim, measured in 3D including y; for example,
        /// radius 3, aim at the origin and hit (0,0,-6) give (0,0,-3).
        /// </summary>
        private Vector3 ClampHitPoint(Vector3 hit)
        {
            if (Vector3.Distance(hit, _aim.transform.position) <= _maxRadius)
            {
                return hit;
            }

            var vec = (hit - _aim.transform.position);
            return vec.normalized * _maxRadius + _aim.transform.position;
        }

        /// <summary>
        /// Moves the holder end of both ropes, then draws the ball below the slingshot when the aim
        /// obstacle lies ahead of the aim on z, and above it otherwise.
        /// </summary>
        private void UpdateRopePositions()
        {
            _leftRopePositioner.LineRenderer.SetPosition(0, _leftRopePositioner.GetCurrentRopeHolderPosition(SlingshotRopeSide.Left, _holder.transform.position));
            _rightRopePositioner.LineRenderer.SetPosition(0, _rightRopePositioner.GetCurrentRopeHolderPosition(SlingshotRopeSide.Right, _holder.transform.position));
            _ballSpriteRenderer.sortingOrder = _aim.position.z < _obstaclePoint.z
                ? BallSpriteRendererUnderSlingshot
                : BallSpriteRendererAboveSlingshot;
        }

        /// <summary>
        /// Touches count only against colliders on the Raycast layer within 150 units of the camera
        /// ray's origin.
        /// </summary>
        private static bool IsHitRaycasted(Ray ray, out RaycastHit hit)
        {
            var mask = TouchHelper.LayerMaskByName("Raycast");
            return Physics.Raycast(ray, out hit, 150.0f, mask);
        }
    }
}

/*
 * Displays world-space text that rises, fades and turns to face the camera, then reports
 * completion. Init picks the numeric or plain text field and stores the start position and
 * callback. Spawn places the object, sizes the font by camera distance and starts a coroutine that
 * animates it every frame until the duration runs out. Delete destroys the object. The caller
 * learns that the animation has ended only through the callback.
 */
namespace Welvalin.UI
{
	using System;
	using System.Collections;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class FloatingText : MonoBehaviour
	{
		[SerializeField] private TextMeshPro _textField;
		[SerializeField] private TextMeshPro _numericField;
		[SerializeField] private float _duration;
		[SerializeField] private float _fadeTime;
		[SerializeField] private float _speed;
		[SerializeField] private Color32 _startColor;
		[SerializeField] private int _minFontSize = 16;
		[SerializeField] private int _maxFontSize = 40;
		
		private float _distanceToCameraFactor;
		private string _text;
		private Vector3 _startPosition;
		private Action _onFinishCallback;
		private Transform _cameraTransform;
		private bool _isNumeric;
		private TextMeshPro _currentTextField;

		private Vector3 _lastPosition = Vector3.zero;
		private Quaternion _lastRotation = Quaternion.identity;

		public void Init(Vector3 startPosition, string text, Action onFinishCallback, bool isNumericText = false, float distanceToCaneraFactor = 4.1f)
		{
			_cameraTransform = Camera.main.transform;

			_text = text;
			_startPosition = startPosition;
			_onFinishCallback = onFinishCallback;
			_isNumeric = isNumericText;
			_distanceToCameraFactor = distanceToCaneraFactor;

			_numericField.gameObject.SetActive(_isNumeric);
			_textField.gameObject.SetActive(!_isNumeric);

			if (_isNumeric)
			{
				_currentTextField = _numericField;
				_numericField.text = _text;
			}
			else
			{
				_currentTextField = _textField;
				_textField.text = _text;
			}
		}

		public void Spawn()
		{
			transform.position = _startPosition;
			_currentTextField.transform.localPosition = Vector3.zero;

			var cameraDistance = Vector3.Distance(_cameraTransform.position, transform.position);
			// Font size grows with camera distance. For example, 41 units with factor 4.1 gives
			// 10, raised to the minimum of 16, and 205 units gives 50, lowered to the maximum of
			// 40.
			_currentTextField.fontSize = Mathf.Clamp(cameraDistance / _distanceToCameraFactor, _minFontSize, _maxFontSize);
			StartCoroutine(SpawnFloatingText());
		}

		public void Delete()
		{
			Destroy(gameObject);
		}

		private IEnumerator SpawnFloatingText()
		{
			var currentDuration = _duration;
			var alpha = 255f;
			
			while (currentDuration > 0f)
			{
				currentDuration -= Time.deltaTime;

				// Fading begins once the remaining time reaches _fadeTime. Each frame removes
				// deltaTime/_fadeTime of full opacity, so alpha reaches zero at about the time the
				// duration ends.
				if (currentDuration <= _fadeTime)
				{
					alpha = Mathf.Clamp(alpha - Time.deltaTime / _fadeTime * 255f, 0f, 255f);
				}

				_currentTextField.color = new Color32(_startColor.r, _startColor.g, _startColor.b, (byte) alpha);
				// The rise speed scales with the remaining time, so the text slows as it nears the
				// end.
				_currentTextField.transform.position += new Vector3(0, currentDuration * _speed * Time.deltaTime, 0);

				// The camera's rotation is copied only after the camera has moved or turned since
				// the last copy, and it keeps the text facing the same way as the camera.
				if (!TMPro_ExtensionMethods.Compare(_lastPosition, _cameraTransform.position, 1000)
				    || !TMPro_ExtensionMethods.Compare(_lastRotation, _cameraTransform.rotation, 1000))
				{
					_lastPosition = _cameraTransform.position;
					_lastRotation = _cameraTransform.rotation;
					transform.rotation = _lastRotation;
				}
				
				yield return
					new WaitForEndOfFrame();
			}

			// The object is not destroyed here; the owner of the callback decides what happens
			// next, for example by calling Delete.
			_onFinishCallback?.Invoke();
		}
	}
}

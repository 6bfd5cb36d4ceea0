/*
 * Puts the default ball material back on the assigned renderer every time this component is
 * enabled.
 */
using UnityEngine;

namespace Welvalin.Level.Balls.Scripts
{
	public class BallMaterialChanger : MonoBehaviour
	{
		[SerializeField] 
		private Material _defaultBallMaterial;

		[SerializeField] 
		private Renderer _renderer;

		private void OnEnable()
		{
			_renderer.material = _defaultBallMaterial;
		}
	}
}

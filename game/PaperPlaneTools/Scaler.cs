/*
 * Shrinks the object uniformly every frame, in edit mode too, so its rect fits within the maxWidth
 * and maxHeight fractions of the parent rect, never scaling above 1. Example: parent width 800,
 * maxWidth 0.5 and own width 1000 give 400/1000 = 0.4; if the height allows 1, the scale is 0.4.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PaperPlaneTools {
	/// <summary>
	/// Component to scale rect transfrorm to become inside max rect area. Useful for make ui scale independent from resolution (in some way).
	/// </summary>
	[ExecuteInEditMode]
	public class Scaler : MonoBehaviour {
		/// <summary>
		/// Max size horizontally.
		/// </summary>
		public float maxWidth = 1f;
		/// <summary>
		/// Max size vertically.
		/// </summary>
		public float maxHeight = 1f;

		void Update () {

			RectTransform rectTransform = GetComponent<RectTransform> ();
			RectTransform rectTransformParent = (transform.parent == null) ? null : transform.parent.GetComponent<RectTransform>();

			float scaleOfWidth = 1;
			float currentWidth = rectTransform.rect.width;
			// Without a parent RectTransform the available size is 0, so a positive own size
			// scales to 0.
			float width = (rectTransformParent != null) ? rectTransformParent.rect.width : 0;
			if (currentWidth > 0) {
				scaleOfWidth = Mathf.Min(1, width * maxWidth / currentWidth);
			}
			float scaleOfHeight = 1;
			float currentHeight = rectTransform.rect.height;
			float height = (rectTransformParent != null) ? rectTransformParent.rect.height : 0;
			if (currentHeight > 0) {
				scaleOfHeight = Mathf.Min(1, height * maxHeight / currentHeight);
			}

			float scaleValue = Mathf.Min (scaleOfWidth, scaleOfHeight);
			transform.localScale = new Vector3 (scaleValue, scaleValue, 1);
		}
	}

}

/*
 * Positions one rope of the slingshot as a LineRenderer. Its first point follows the holder,
 * shifted sideways by 0.9 depending on the side. FixPosition sets its second point to a fixed
 * anchor near the slingshot frame. SlingshotController keeps the first point updated during a
 * drag.
 */
using UnityEngine;

namespace Welvalin.Arkanoid
{
    public class SlingshotRopePositioner : MonoBehaviour
    {
        [SerializeField]
        private SlingshotRopeSide _side;

        [SerializeField]
        private Transform _slingshot;
    
        [SerializeField]
        private Transform _holder;

        /// <summary>
        /// Fetched from the same GameObject on first use and cached after that.
        /// </summary>
        public LineRenderer LineRenderer => _lineRenderer ?? (_lineRenderer = GetComponent<LineRenderer>());
        private LineRenderer _lineRenderer;

        /// <summary>
        /// Each side has its own anchor offsets from the slingshot transform, so the two ropes
        /// attach at different points.
        /// </summary>
        public void FixPosition()
        {
            switch (_side)
            {
                case SlingshotRopeSide.Left:
                    LineRenderer.SetPositions(new[]
                    {
                        GetCurrentRopeHolderPosition(_side, _holder.position),
                        new Vector3(_slingshot.position.x - 2.15f, _slingshot.position.y + 0.7f, _slingshot.position.z + 1.16f),
                    });
                    break;
                case SlingshotRopeSide.Right:
                    LineRenderer.SetPositions(new[]
                    {
                        GetCurrentRopeHolderPosition(_side, _holder.position),
                        new Vector3(_slingshot.position.x + 2.3f, _slingshot.position.y + 0.7f, _slingshot.position.z + 1.36f),
                    });
                    break;
            }
        }

        /// <summary>
        /// Any side other than Left is placed as the right rope, which also sits 0.08 higher than
        /// the left.
        /// </summary>
        public Vector3 GetCurrentRopeHolderPosition(SlingshotRopeSide ropeSide, Vector3 holderPosition)
        {
            switch (ropeSide)
            {
                case SlingshotRopeSide.Left:
                    return new Vector3(
                        holderPosition.x - 0.9f, 
                        _slingshot.transform.position.y, 
                        holderPosition.z + 0.08f);
                default:
                    return new Vector3(
                        holderPosition.x + 0.9f, 
                        _slingshot.transform.position.y + 0.08f, 
                        holderPosition.z + 0.08f);
            }
        }

        private void Awake()
        {
            LineRenderer.sortingLayerName = "Slingshot";
            LineRenderer.sortingOrder = 5;
        }
    }
}

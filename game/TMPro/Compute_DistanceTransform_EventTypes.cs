/*
 * Event kinds for the distance transform: still processing, or completed.
 */
namespace TMPro
{
    public enum Compute_DistanceTransform_EventTypes { Processing, Completed };
}

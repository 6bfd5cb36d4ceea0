/*
 * Lightning effect options: how the camera is treated, the phase reported to a custom transform
 * handler, and whether quality settings limit a bolt.
 */
namespace DigitalRuby.ThunderAndLightning
{
    public enum CameraMode
    {
        /// <summary>
        /// Auto is 0, so it is the default, and Unknown is 4.
        /// </summary>
        Auto,
        Perspective,
        OrthographicXY,
        OrthographicXZ,

        /// <summary>
        /// Camera mode is unknown
        /// </summary>
        Unknown
    }

    public enum LightningCustomTransformState
    {
        /// <summary>
        /// Started, Executing and Ended are 0, 1 and 2, in that order.
        /// </summary>
        Started,
        Executing,
        Ended
    }

    /// <summary>
    /// Settings for lightning bolts
    /// </summary>
    public enum LightningBoltQualitySetting
    {
        /// <summary>
        /// No effect
        /// </summary>
        UseScript,

        /// <summary>
        /// Try to limit this lightning bolt script to the global Unity lightning quality setting
        /// </summary>
        LimitToQualitySetting
    }
}

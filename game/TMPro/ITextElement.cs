/*
 * Contract for text elements: a shared material, a rebuild for each canvas update stage, and an
 * instance id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Interface for proper sorting.
    /// </summary>
    public interface ITextElement
    {
        Material sharedMaterial { get; }

        void Rebuild(CanvasUpdate update);

        int GetInstanceID();
    }
}

/*
 * Empty abstract MonoBehaviour base shared by saveable components such as BrickConfig.
 */
namespace Welvalin.Shared.Scripts.Save.Base
{
    using UnityEngine;
    
    [System.Serializable]
    public abstract class BaseSaveableObject : MonoBehaviour
    {
        
    }
}

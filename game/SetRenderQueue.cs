/*
 * On Awake, sets the render queue of each of this renderer's materials from the array entry at the
 * same index, leaving any beyond the shorter array unchanged.
 */
using UnityEngine;



[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
    [SerializeField] private int[] _mQueues = new int[]{3000};
    
	protected void Awake()
	{
        Material[] materials = GetComponent<Renderer>().materials;
        for(int j = 0; j < materials.Length && j < _mQueues.Length; j++)
        {
            materials[j].renderQueue = _mQueues[j];
        }
	}
}

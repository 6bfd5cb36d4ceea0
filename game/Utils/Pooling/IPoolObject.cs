/*
 * Contract for pooled objects: a settable pool container and a pool transform.
 */
using UnityEngine;

namespace Welvalin.Utils.Pooling
{
    public interface IPoolObject
    {
        PoolContainer PoolContainer { get; set; }
        Transform PoolTransform { get; }
    }
}

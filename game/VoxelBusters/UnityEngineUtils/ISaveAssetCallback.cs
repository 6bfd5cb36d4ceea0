/*
 * Declares one parameterless, void hook, OnBeforeSave, for implementing types to supply.
 */
namespace VoxelBusters.UnityEngineUtils
{
    public interface ISaveAssetCallback
    {
        void OnBeforeSave();
    }
}

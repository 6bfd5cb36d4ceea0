// Stand-in for Voxel Busters Native Plugins' NPBinding: the entry to the game services and cloud services stand-ins.
using UnityEngine;
using VoxelBusters.NativePlugins;

public static class NPBinding
{
    static GameService _gameServices;
    static CloudServices _cloudServices;

    static NPBinding()
    {
        Engine.Resetting += () =>
        {
            _gameServices = null;
            _cloudServices = null;
        };
    }

    public static GameService GameServices => _gameServices ?? (_gameServices = new GameService());
    public static CloudServices CloudServices => _cloudServices ?? (_cloudServices = new CloudServices());
}

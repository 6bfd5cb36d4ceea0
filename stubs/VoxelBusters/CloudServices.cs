// Stand-in for Voxel Busters Native Plugins' cloud key-value store (iCloud / Google saved games): keeps its values in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eCloudDataStoreValueChangeReason { SERVER_CHANGE, INITIAL_SYNC_CHANGE, QUOTA_VIOLATION_CHANGE, ACCOUNT_CHANGE }

    public class CloudServices
    {
        public static event Action<bool> KeyValueStoreDidInitialiseEvent;
        public static event Action<eCloudDataStoreValueChangeReason, string[]> KeyValueStoreDidChangeExternallyEvent;

        static CloudServices()
        {
            Engine.Resetting += () =>
            {
                KeyValueStoreDidInitialiseEvent = null;
                KeyValueStoreDidChangeExternallyEvent = null;
            };
        }

        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public int SynchroniseCount { get; private set; }

        public void Initialise() => KeyValueStoreDidInitialiseEvent?.Invoke(true);

        public void SetString(string key, string value) => Values[key] = value;

        public string GetString(string key) => Values.TryGetValue(key, out var value) ? value : null;

        public void RemoveKey(string key) => Values.Remove(key);

        /// <summary>
        /// It only counts calls, where the plugin syncs the store with the cloud, and nothing in
        /// this class ever raises KeyValueStoreDidChangeExternallyEvent.
        /// </summary>
        public void Synchronise() => SynchroniseCount++;
    }
}

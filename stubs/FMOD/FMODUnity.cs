// Stand-in for FMOD's Unity integration (FMODUnity): no sound; keeps the events played and the instances created.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        public struct OneShot
        {
            public string Path;
            public Vector3 Position;
            public string Parameter;
            public float Value;
        }

        static FMOD.SystemState _lowlevel = new FMOD.SystemState();

        public static readonly List<OneShot> OneShots = new List<OneShot>();
        public static readonly List<EventInstance> Instances = new List<EventInstance>();
        public static bool EventsPaused { get; private set; }

        static RuntimeManager()
        {
            Engine.Resetting += () =>
            {
                OneShots.Clear();
                Instances.Clear();
                EventsPaused = false;
                _lowlevel = new FMOD.SystemState();
            };
        }

        public static FMOD.System LowlevelSystem => new FMOD.System { state = _lowlevel };
        public static FMOD.Studio.System StudioSystem => new FMOD.Studio.System { valid = true };

        public static EventInstance CreateInstance(string path)
        {
            var instance = new EventInstance(new EventState { path = path });
            Instances.Add(instance);
            return instance;
        }

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            OneShots.Add(new OneShot { Path = path, Position = position });
        }

        public static void PlayOneShot(string path, string parameterName, float parameterValue, Vector3 position = default)
        {
            OneShots.Add(new OneShot { Path = path, Position = position, Parameter = parameterName, Value = parameterValue });
        }

        public static void PauseAllEvents(bool paused)
        {
            // Only instances made so far get the flag, and later ones start unpaused, while FMOD's
            // integration pauses the master bus, which covers later events too.
            EventsPaused = paused;
            foreach (var instance in Instances)
                instance.state.paused = paused;
        }
    }

    public class StudioListener : MonoBehaviour
    {
        public int ListenerNumber;
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        [EventRef] public string Event = "";
        readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
        EventInstance _instance;

        public EventInstance EventInstance => _instance;

        public void Play()
        {
            if (_instance.isValid()) _instance.stop(STOP_MODE.IMMEDIATE);
            _instance = RuntimeManager.CreateInstance(Event);
            foreach (var parameter in _parameters)
                _instance.setParameterValue(parameter.Key, parameter.Value);
            _instance.start();
        }

        public void Stop()
        {
            if (_instance.isValid()) _instance.stop(STOP_MODE.ALLOWFADEOUT);
        }

        public void SetParameter(string name, float value)
        {
            _parameters[name] = value;
            if (_instance.isValid()) _instance.setParameterValue(name, value);
        }

        public bool IsPlaying()
        {
            // Only PLAYING counts here, while FMOD's emitter treats any state but STOPPED as
            // playing, so STARTING and STOPPING would count there.
            _instance.getPlaybackState(out var state);
            return _instance.isValid() && state == PLAYBACK_STATE.PLAYING;
        }
    }
}

// Stand-in for the FMOD audio engine (FMOD, FMOD.Studio): no sound; event instances keep their parameters and playing state.
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }

    public struct System
    {
        internal SystemState state;

        public bool isValid() => state != null;

        public RESULT mixerSuspend()
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.mixerSuspended = true;
            return RESULT.OK;
        }

        public RESULT mixerResume()
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.mixerSuspended = false;
            return RESULT.OK;
        }

        public RESULT setDSPBufferSize(uint bufferlength, int numbuffers)
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.bufferLength = bufferlength;
            state.bufferCount = numbuffers;
            return RESULT.OK;
        }
    }

    internal class SystemState
    {
        internal bool mixerSuspended;
        internal uint bufferLength;
        internal int bufferCount;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    public struct System
    {
        internal bool valid;
        public bool isValid() => valid;
    }

    // A handle to one instance of an FMOD event; the default value is an invalid handle, as in FMOD.
    public struct EventInstance
    {
        internal EventState state;

        internal EventInstance(EventState state) { this.state = state; }

        public string Path => state?.path;
        public bool Paused => state != null && state.paused;

        public bool isValid() => state != null && !state.released;

        public RESULT start()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            // The state goes straight to PLAYING, while FMOD reports STARTING until its next
            // update.
            state.playback = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            // The mode is ignored and the state goes straight to STOPPED, while FMOD passes
            // through STOPPING during an ALLOWFADEOUT fade.
            state.playback = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public void clearHandle() => state = null;

        public RESULT release()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            // The handle turns invalid at once, while FMOD keeps a released instance valid until
            // it has stopped and been destroyed.
            state.released = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isValid() ? this.state.playback : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setParameterValue(string name, float value)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.parameters[name] = value;
            return RESULT.OK;
        }
    }

    internal class EventState
    {
        internal string path;
        internal PLAYBACK_STATE playback = PLAYBACK_STATE.STOPPED;
        internal bool released, paused;
        internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
    }
}

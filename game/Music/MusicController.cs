/*
 * Drives the game's FMOD music with one main-music event and one arcade-mode event. Their named
 * parameters are flipped between 0 and 1 as play moves between the episode map, the ball game and
 * its win or lose outcome. The music and effects on/off preferences live in PlayerPrefs as
 * enum-named ints, and UpdateSnapshot turns that pair into one of four mixer snapshots. The public
 * event methods act on instances that Init creates. OnReset tears those instances down and clears
 * _initialized, so a later Init builds them again.
 */
using Welvalin.Shared.Utils;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;
using STOP_MODE = FMOD.Studio.STOP_MODE;
using AudioType = Welvalin.Shared.Scripts.Enums.AudioType;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Music {
    [RequireComponent(typeof(StudioListener))]
    public class MusicController : MonoSingleton<MusicController> {
	    private const string OnEpisode1 = "OnEpisode1";
	    private const string OnWin = "OnWin";
	    private const string OnLose = "OnLose";
	    private const string OnStart = "OnStart";
	    private const string OnBallLoose = "OnBallLoose";
	    
		[SerializeField] 
		private uint _bufferLenght = 1024;
		[SerializeField] 
		private int _buffersCount = 4;

		[SerializeField] 
		[EventRef]
		private string _mainMusic = "event:/Music/Main";
	    [SerializeField] 
	    [EventRef]
	    private string _arkanoidMusic = "event:/Music/Arcanoid";

	    [SerializeField] 
	    [EventRef]
	    private string _allMusicSnapshot = "snapshot:/All Sounds";
	    [SerializeField] 
	    [EventRef]
	    private string _muteSnapshot = "snapshot:/All Off";
	    [SerializeField] 
	    [EventRef]
	    private string _musicSnapshot = "snapshot:/Music Only";
	    [SerializeField] 
	    [EventRef]
	    private string _effectsSnapshot = "snapshot:/Music Off";

		/// <summary>
		/// Main music instance, created in Init. The episode and arcade methods only stop and
		/// restart it; it is released in OnReset.
		/// </summary>
		private EventInstance _musicEv;
	    /// <summary>
	    /// Arcade instance. ExitFromArkanoid releases it and clears the handle, so isValid()
	    /// becomes false and EnterToArkanoid creates a fresh one.
	    /// </summary>
	    private EventInstance _arkanoidEv;
	    /// <summary>
	    /// Currently running mixer snapshot, replaced whenever UpdateSnapshot sees the preferences
	    /// change.
	    /// </summary>
	    private EventInstance _snapshot;
	    private EventInstance _prevSnapshot;

	    /// <summary>
	    /// Preference values as of the last snapshot choice, compared against PlayerPrefs so
	    /// UpdateSnapshot can skip redundant work.
	    /// </summary>
	    private bool _isMusicOn;
	    private bool _isEffectsOn;
	    
	    private bool _initialized;
		private StudioListener _studioListener;

		/// <summary>
		/// Set on the first EnterToEpisode and never cleared in this class, so OnEpisode1 is sent
		/// as 0 only on that first entry.
		/// </summary>
		private bool _isEnterToEpisodeIntroPlayed;
		
		/// <summary>
		/// Stops both events at once with no fade and releases them, then clears _initialized so
		/// the guard in Init lets the next Init rebuild everything.
		/// </summary>
		protected override void OnReset() {
			base.OnReset();
			if (_musicEv.isValid()) {
				_musicEv.stop(STOP_MODE.IMMEDIATE);
				_musicEv.release();
			}
			
			if (_arkanoidEv.isValid()) {
				_arkanoidEv.stop(STOP_MODE.IMMEDIATE);
				_arkanoidEv.release();
			}

			_initialized = false;
			_studioListener = null;
		}
		
		/// <summary>
		/// Guarded by _initialized, so repeated calls leave the DSP buffer settings and the created
		/// instances untouched.
		/// </summary>
		protected override void Init() {
			
			if (_initialized) {
				return;
			}
			
			base.Init();

			RuntimeManager.LowlevelSystem.setDSPBufferSize(_bufferLenght, _buffersCount);
			
			_studioListener = GetComponent<StudioListener>();

			// Only an unset listener number of 0 is overridden; any other value set on the
			// component is kept.
			if (_studioListener.ListenerNumber == 0) {
				_studioListener.ListenerNumber = 2;
			}

			_musicEv = RuntimeManager.CreateInstance(_mainMusic);
			_arkanoidEv = RuntimeManager.CreateInstance(_arkanoidMusic);
			_musicEv.setParameterValue(OnEpisode1, 0);
			_musicEv.setParameterValue(OnWin, 0);
			_musicEv.setParameterValue(OnLose, 0);
			_arkanoidEv.setParameterValue(OnStart, 0);
			_arkanoidEv.setParameterValue(OnBallLoose, 0);
			_arkanoidEv.setParameterValue(OnWin, 0);
			_arkanoidEv.setParameterValue(OnLose, 0);
			
			// Runs while _initialized is still false, so the early-return check in UpdateSnapshot
			// cannot skip it and a snapshot is always created here.
			UpdateSnapshot();

			_initialized = true;
		}

		/// <summary>
		/// Picks a snapshot from the two preferences: both off gives _muteSnapshot, both on gives
		/// _allMusicSnapshot, music only gives _musicSnapshot, and effects only gives
		/// _effectsSnapshot. The old snapshot fades out and is released before the new one starts.
		/// If neither preference changed since the last call and the controller is initialized,
		/// nothing happens.
		/// </summary>
		public void UpdateSnapshot() {
			if (_isMusicOn == IsMusicOn() && _isEffectsOn == IsEffectsOn() && _initialized) {
				return;
			}
			
			if (_snapshot.isValid()) {
				_snapshot.stop(STOP_MODE.ALLOWFADEOUT);
				_snapshot.release();
			}

			if (!IsMusicOn() && !IsEffectsOn()) {
				_snapshot = RuntimeManager.CreateInstance(_muteSnapshot);
			} else if (IsMusicOn() && IsEffectsOn()) {
				_snapshot = RuntimeManager.CreateInstance(_allMusicSnapshot);
			} else if (IsMusicOn() && !IsEffectsOn()) {
				_snapshot = RuntimeManager.CreateInstance(_musicSnapshot);
			} else if (!IsMusicOn() && IsEffectsOn()) {
				_snapshot = RuntimeManager.CreateInstance(_effectsSnapshot);
			}

			_isMusicOn = IsMusicOn();
			_isEffectsOn = IsEffectsOn();

			if (_snapshot.isValid()) {
				_snapshot.start();
			}
		}

	    /// <summary>
	    /// Fades the main music out and zeroes its parameters, then recreates the arcade event if
	    /// ExitFromArkanoid cleared it. An arcade event that is already playing is stopped
	    /// immediately and started again, so entering always begins the arcade music from the
	    /// start. Its parameters are zeroed after start as well as at creation.
	    /// </summary>
	    public void EnterToArkanoid() {
			_musicEv.stop(STOP_MODE.ALLOWFADEOUT);

			_musicEv.setParameterValue(OnEpisode1, 0);
			_musicEv.setParameterValue(OnWin, 0);
			_musicEv.setParameterValue(OnLose, 0);
			
		    if (!_arkanoidEv.isValid()) {
			    _arkanoidEv = RuntimeManager.CreateInstance(_arkanoidMusic);
			    _arkanoidEv.setParameterValue(OnStart, 0);
			    _arkanoidEv.setParameterValue(OnBallLoose, 0);
			    _arkanoidEv.setParameterValue(OnWin, 0);
			    _arkanoidEv.setParameterValue(OnLose, 0);
		    }
		    
		    PLAYBACK_STATE playbackState;
		    _arkanoidEv.getPlaybackState(out playbackState);

		    if (playbackState != PLAYBACK_STATE.PLAYING) {
			    _arkanoidEv.start();
		    } else {
			    _arkanoidEv.stop(STOP_MODE.IMMEDIATE);
			    _arkanoidEv.start();
		    }
		    
		    _arkanoidEv.setParameterValue(OnStart, 0);
		    _arkanoidEv.setParameterValue(OnBallLoose, 0);
		    _arkanoidEv.setParameterValue(OnWin, 0);
		    _arkanoidEv.setParameterValue(OnLose, 0);
	    }

	    /// <summary>
	    /// Stops and releases the arcade event and clears its handle, so the next EnterToArkanoid
	    /// sees an invalid handle and creates a new instance. The main music is not restarted here.
	    /// </summary>
	    public void ExitFromArkanoid() {
			_arkanoidEv.stop(STOP_MODE.IMMEDIATE);
		    _arkanoidEv.release();
		    _arkanoidEv.clearHandle();

		    _musicEv.setParameterValue(OnWin, 0);
		    _musicEv.setParameterValue(OnLose, 0);
	    }

	    /// <summary>
	    /// Reads the main music state first, so the event is started only when it is not already
	    /// playing and an ongoing track is not restarted. OnEpisode1 is set from the flag before
	    /// the flag is raised: the first call sends 0 and later calls send 1. The arcade event
	    /// fades out unless it is already stopping.
	    /// </summary>
	    public void EnterToEpisode() {
		    PLAYBACK_STATE playbackState;
		    _musicEv.getPlaybackState(out playbackState);

			_musicEv.setParameterValue(OnEpisode1, _isEnterToEpisodeIntroPlayed ? 1 : 0);

		    _isEnterToEpisodeIntroPlayed = true;

		    if (playbackState != PLAYBACK_STATE.PLAYING) {
			    _musicEv.start();
		    }

		    _arkanoidEv.getPlaybackState(out playbackState);
		    
		    if (playbackState != PLAYBACK_STATE.STOPPING) {
			    _arkanoidEv.stop(STOP_MODE.ALLOWFADEOUT);
		    }
	    }

	    /// <summary>
	    /// Ball-state parameters on the arcade event. OnBallStart and BallLoose each set their own
	    /// flag to 1 and the other to 0. Win and Lose also zero both ball flags and set exactly one
	    /// of OnWin and OnLose.
	    /// </summary>
	    public void OnBallStart() {
		    _arkanoidEv.setParameterValue(OnStart, 1f);
		    _arkanoidEv.setParameterValue(OnBallLoose, 0f);
	    }
	    
	    public void BallLoose() {
		    _arkanoidEv.setParameterValue(OnStart, 0f);
		    _arkanoidEv.setParameterValue(OnBallLoose, 1f);
	    }

	    public void Win() {
		    _arkanoidEv.setParameterValue(OnStart, 0f);
		    _arkanoidEv.setParameterValue(OnBallLoose, 0f);
		    _arkanoidEv.setParameterValue(OnWin, 1);
		    _arkanoidEv.setParameterValue(OnLose, 0);
	    }

	    public void Lose() {
		    _arkanoidEv.setParameterValue(OnStart, 0f);
		    _arkanoidEv.setParameterValue(OnBallLoose, 0f);
		    _arkanoidEv.setParameterValue(OnWin, 0);
		    _arkanoidEv.setParameterValue(OnLose, 1);
	    }

	    /// <summary>
	    /// Clears the outcome flags on the main music event only; the arcade event's flags are left
	    /// as they are.
	    /// </summary>
	    public void LevelEnd() {
		    _musicEv.setParameterValue(OnWin, 0);
		    _musicEv.setParameterValue(OnLose, 0);
	    }

	    /// <summary>
	    /// Read straight from PlayerPrefs on each call, so these reflect a toggle immediately, even
	    /// though the snapshot does not change until UpdateSnapshot runs.
	    /// </summary>
	    public static bool IsMusicOn() {
			return AudioMode.On == GetAudioMode(AudioType.Music);
		}
		
		public static bool IsEffectsOn() {
			return AudioMode.On == GetAudioMode(AudioType.Effects);
		}
		
		/// <summary>
		/// Only saves the flipped preference; call UpdateSnapshot on the instance afterwards for
		/// the mix to follow.
		/// </summary>
		public static void ToggleMusic() {
			SaveAudioMode(AudioType.Music, IsMusicOn() ? AudioMode.Off : AudioMode.On);
		}
		
		public static void ToggleEffects() {
			SaveAudioMode(AudioType.Effects, IsEffectsOn() ? AudioMode.Off : AudioMode.On);
		}

		public static void PlayButtonClickedSound() {
			RuntimeManager.PlayOneShot("event:/UI/button_press");
		}

		/// <summary>
		/// A missing key means On, so music and effects start enabled until a preference has been
		/// saved.
		/// </summary>
		private static AudioMode GetAudioMode(AudioType audioType) {
			var key = GetPlayerPrefsKey(audioType);

			return PlayerPrefs.HasKey(key)
				? (AudioMode) PlayerPrefs.GetInt(key)
				: AudioMode.On;
		}

		private static void SaveAudioMode(AudioType audioType, AudioMode audioMode) {
			PlayerPrefs.SetInt(GetPlayerPrefsKey(audioType), (int) audioMode);
		}

		/// <summary>
		/// The key is the enum member's name, for example AudioType.Music is stored under "Music",
		/// so renaming an AudioType member loses its saved preference.
		/// </summary>
		private static string GetPlayerPrefsKey(AudioType audioType) {
			return audioType.ToString();
		}
	}
}

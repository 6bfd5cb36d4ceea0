/*
 * Tracks the current episode and level and loads scenes through the SplashScreen singleton:
 * episodes come with the EpisodeGui scene beside them, and levels go into the Empty scene. The
 * last episode is stored in PlayerPrefs so that LoadLastEpisode can return to it. When the active
 * scene is Editor, both current ids read as 1 whatever was set.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;
using UnityEngine;

using UnityEngine.SceneManagement;
using Application = UnityEngine.Application;

namespace Welvalin.Shared.Scripts.Managers
{
	public class SceneManager : AbstractGameManager
	{
		public bool IsInArcanoid { get; private set; }
		public bool IsGameStarted { get; private set; }

		public int CurrentEpisodeId
		{
			get { return IsEditorSceneLoaded() ? 1 : _episodeCurrentId; }
			set { _episodeCurrentId = value; }
		}

		public int CurrentLevelId
		{
			get { return IsEditorSceneLoaded() ? 1 : _levelCurrentId; }
			private set { _levelCurrentId = value; }
		}

		public const string StartSceneName = "Start";

		private const string LastEpisodeKey = "LastEpisode";
		private const string LastEventEpisodeTypeKey = "LastEventEpisode";
		private const string EmptySceneIndex = "Empty";

		/// <summary>
		/// Keys are episode ids. LoadEpisode and LoadScene fall back to the dictionary's first
		/// entry for any id not listed, and GetEpisodesCount returns this count.
		/// </summary>
		private readonly Dictionary<int, string> _episodesSceneNames = new Dictionary<int, string>
		{
			{1, "Episode1"},		
			{2, "Episode2"},
			{3, "Episode3"},
			{4, "Episode4"}

        };

		private int _episodeCurrentId = 1;
		private int _levelCurrentId = 1;

		/// <summary>
		/// Stores the episode in PlayerPrefs and deletes the last event episode key before loading.
		/// For example, LoadEpisode(7) stores the first key, then LoadScene logs an error and loads
		/// that first episode.
		/// </summary>
		public void LoadEpisode(int episodeId)
		{
			PlayerPrefs.SetInt(LastEpisodeKey, _episodesSceneNames.ContainsKey(episodeId) ? episodeId : _episodesSceneNames.First().Key);

			PlayerPrefs.DeleteKey(LastEventEpisodeTypeKey);

			PlayerPrefs.Save();

			LoadScene(episodeId);
		}

		private void LoadScene(int episodeId)
		{
			IsInArcanoid = false;

			if (!_episodesSceneNames.ContainsKey(episodeId))
			{
				Debug.LogError("Wrong episode id: " + episodeId);

				episodeId = _episodesSceneNames.First().Key;
			}

			CurrentEpisodeId = episodeId;

			LoadScene(_episodesSceneNames[episodeId], "EpisodeGui");
        }

		/// <summary>
		/// A missing or zero stored value means episode 1; any other value goes through
		/// LoadEpisode's checks.
		/// </summary>
		public void LoadLastEpisode()
		{
			const int firstEpisode = 1;

			var lastEpisode = PlayerPrefs.HasKey(LastEpisodeKey) && PlayerPrefs.GetInt(LastEpisodeKey) != 0
				? PlayerPrefs.GetInt(LastEpisodeKey) : firstEpisode;

			LoadEpisode(lastEpisode);
		}

		/// <summary>
		/// Records the level id for CurrentLevelId to report, and loads the Empty scene with no GUI
		/// scene.
		/// </summary>
		public void LoadLevel(int levelId)
		{
			IsInArcanoid = true;

			CurrentLevelId = levelId;

			LoadScene(EmptySceneIndex);
		}

		public bool IsEditorSceneLoaded()
		{
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("Editor");
		}

		public bool IsEmptySceneLoaded()
		{
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(EmptySceneIndex);
		}

		public bool IsEpisodeSceneLoaded()
		{
			// A prefix match, so any scene whose name starts with Episode counts, including every
			// name in _episodesSceneNames.
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Episode");
		}

		public bool IsStartSceneLoaded()
		{
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(StartSceneName);
		}

		/// <summary>
		/// Throws KeyNotFoundException if CurrentEpisodeId was set through its public setter to an
		/// id not in the map.
		/// </summary>
		public string GetCurrentEpisodeName()
		{
			return _episodesSceneNames[CurrentEpisodeId];
		}

		public int GetEpisodesCount()
		{
			return _episodesSceneNames.Count;
		}

		/// <summary>
		/// Sets IsGameStarted on every SceneLoaded message; nothing here ever sets it back to
		/// false.
		/// </summary>
		protected override void Initialize()
		{
			MonoSingleton<EventSystem.MessagingSystem>.Instance
				.AddListener(MessageType.SceneLoaded, message =>
					{
						IsGameStarted = true;
						return false;
					},
					EventSystem.ListenerPriority.MiddleLevel);
        }

        /// <summary>
        /// The int overload above picks the scene names, and this static one hands them to the
        /// splash screen, with force false by default.
        /// </summary>
        static void LoadScene(string sceneName, string guiSceneName = "", bool force = false)
		{
			MonoSingleton<SplashScreen.SplashScreen>.Instance.LoadScene(sceneName, guiSceneName, force);
        }
	}
}

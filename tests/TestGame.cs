using System;
using System.IO;
using Start;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Starts the game as the start program does (through start/'s StartScenePlayer): fresh engine state on a fresh
    /// temporary save folder, the Start scene, the consent given when the modal asks, frames run until the first
    /// scene has loaded. Restart starts again on the same save folder.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        public const int MaxFrames = 3000;

        public string DataFolder { get; }

        /// <summary>The errors and exceptions logged since the last start.</summary>
        public static string Errors { get; private set; } = "";

        static TestGame()
        {
            Debug.LogWritten += (text, trace, type) => { if (type == LogType.Exception || type == LogType.Error) Errors += text + "\n"; };
        }

        /// <summary>Whether the last start showed the consent modal.</summary>
        public bool ConsentAsked { get; private set; }

        public TestGame(bool giveConsent = true)
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "welvalin-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Begin(giveConsent);
        }

        /// <summary>The running game quits (the engine writes PlayerPrefs then) and starts again on the same folder;
        /// beforeStart runs on the fresh engine state before the first frame.</summary>
        public void Restart(bool giveConsent = true, Action beforeStart = null)
        {
            PlayerPrefs.Save();
            Begin(giveConsent, beforeStart);
        }

        private void Begin(bool giveConsent, Action beforeStart = null)
        {
            Errors = "";
            StartScenePlayer.Begin(DataFolder);
            beforeStart?.Invoke();
            Engine.RunUntil(() => StartScenePlayer.IsFirstSceneLoaded || IsConsentModalShown, MaxFrames);
            ConsentAsked = IsConsentModalShown;
            if (giveConsent)
            {
                GiveConsent();
            }
        }

        public static bool IsConsentModalShown =>
            StartScenePlayer.GdprModal != null && StartScenePlayer.GdprModal.gameObject.activeInHierarchy;

        /// <summary>Ticks and agrees when the modal asks, then runs until the first scene has loaded.</summary>
        public void GiveConsent()
        {
            if (IsConsentModalShown)
            {
                StartScenePlayer.Tap("_agreeTick");
                StartScenePlayer.Tap("_agreeButton");
            }

            if (!Engine.RunUntil(() => StartScenePlayer.IsFirstSceneLoaded, MaxFrames))
            {
                throw new InvalidOperationException("The game did not load its first scene.");
            }
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}

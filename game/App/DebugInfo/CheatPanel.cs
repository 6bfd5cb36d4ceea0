/*
 * Immediate-mode GUI debug panel that forwards button presses to CheatManager. DrawGui fills the
 * screen below the given offset with a box and a vertical scroll view. It draws the arcanoid or
 * the episode cheats depending on the current scene, and then the common cheats. Each clicked
 * button closes the open horizontal group and returns from its section. This keeps every
 * BeginHorizontal paired with an EndHorizontal, and the section's remaining controls are skipped
 * only for that GUI event.
 */
using Welvalin.App.Cheats;
using Welvalin.Shared.Utils;
using UnityEngine;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.DebugInfo
{
    /// <summary>
    /// Debug panel for testing
    /// </summary>
    public class CheatPanel : DebugInfoObject
    {
        /// <summary>
        /// Set once a reset is requested, after which the reset button's caption asks for a reload.
        /// Nothing in this class clears it.
        /// </summary>
        private bool _needReload;
        /// <summary>
        /// Kept across GUI calls because BeginScrollView takes the old position and returns the
        /// updated one.
        /// </summary>
        private Vector2 _scrollPosition = Vector2.zero;

        /// <summary>
        /// Makes an object indestructible
        /// </summary>
        void Awake ()
        {
            // Keeps the panel alive across scene loads.
            DontDestroyOnLoad(this);
        }

        private void DrawCommonCheats (GUIStyle labelsStyle, GUIStyle buttonStyle, float buttonWidth, float buttonHeight)
        {
            GUILayout.Label("Spells", labelsStyle);
            GUILayout.BeginHorizontal();

            // Closing the horizontal group before returning keeps IMGUI's layout groups balanced.
            // Returning without EndHorizontal would leave the group open.
            if (GUILayout.Button("Add spells", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.SetSpells();
                GUILayout.EndHorizontal();
                return;
            }

            if (GUILayout.Button("Reset spells", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.ResetSpells();
                GUILayout.EndHorizontal();
                return;
            }

            GUILayout.EndHorizontal();

            GUILayout.Label("Reset Game", labelsStyle);
            GUILayout.BeginHorizontal();

            // The same button triggers ResetSave every time it is clicked. Only its caption
            // changes after the first click.
            if (GUILayout.Button(_needReload ? "Reload the game to apply" : "Reset game progress", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.ResetSave();
                _needReload = true;
                GUILayout.EndHorizontal();
                return;
            }

            GUILayout.EndHorizontal();

            GUILayout.Label("Advertising", labelsStyle);
            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Debug Ad", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                AdvertisingManager.AdvPlayform.ShowDebugAd();
                GUILayout.EndHorizontal();
                return;
            }

            if (GUILayout.Button("Debug Interstitial", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                AdvertisingManager.AdvPlayform.ShowDebugInterstitial();
                GUILayout.EndHorizontal();
                return;
            }

            GUILayout.EndHorizontal();
        }

        private void DrawArcanoidCheats (GUIStyle labelsStyle, GUIStyle buttonStyle, float buttonWidth, float buttonHeight)
        {
            GUILayout.Label("Level cheats", labelsStyle);
            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Destroy all bricks", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.DestroyAllBricks();
                GUILayout.EndHorizontal();
                return;
            }

            GUILayout.EndHorizontal();
        }

        private void DrawEpisodeCheats (GUIStyle labelsStyle, GUIStyle buttonStyle, float buttonWidth, float buttonHeight)
        {
            GUILayout.Label("Level progress", labelsStyle);
            GUILayout.BeginHorizontal();

            // Read on every GUI call, so the caption follows level progress.
            int currentHouseId = MapManager.GetCurrentHouseId();

            if (GUILayout.Button($"Finish current level: {currentHouseId}", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.FinishLevel(currentHouseId);
                GUILayout.EndHorizontal();
                return;
            }

            // One button per episode, from 1 up to GetEpisodesCount inclusive, at 75% width in the
            // same row. For example, three episodes give buttons 1, 2 and 3.
            for (int episode = 1; episode <= SceneManager.GetEpisodesCount(); episode++)
            {
                if (GUILayout.Button($"Finish episode: {episode}", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth * 0.75f)))
                {
                    MonoSingleton<CheatManager>.Instance.FinishAllLevelOnEpisode(episode);
                    GUILayout.EndHorizontal();
                    return;
                }
            }

            GUILayout.EndHorizontal();

            GUILayout.Label("Resources", labelsStyle);
            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Add resources", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.SetMaximumResources();
                GUILayout.EndHorizontal();
                return;
            }

            if (GUILayout.Button("Reset resources", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.ResetResources();
                GUILayout.EndHorizontal();
                return;
            }

            if (GUILayout.Button("Max energy", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.SetMaximumEnergy();
                GUILayout.EndHorizontal();
                return;
            }

            if (GUILayout.Button("Reset energy", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.ResetEnergy();
                GUILayout.EndHorizontal();
                return;
            }

            GUILayout.EndHorizontal();

            GUILayout.Label("Timers", labelsStyle);
            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Reset chest timer", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.ResetChestTimer();
                GUILayout.EndHorizontal();
                return;
            }

            if (GUILayout.Button("Reset adv timers", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.ResetAdvertisingViewHistory();
                GUILayout.EndHorizontal();
                return;
            }

            if (GUILayout.Button("Set all adv watched", buttonStyle, GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
            {
                MonoSingleton<CheatManager>.Instance.SetAdvertisingViewHistory();
                GUILayout.EndHorizontal();
                return;
            }

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Prepare and show all available functionality
        /// </summary>
        /// <param name="offset"></param>
        public override void DrawGui (float offset)
        {
            // Sizes are relative to the screen. On a 1080x1920 screen with offset 200, the
            // scrollbar is 54 px wide and the area is 1720 px tall.
            float scopeWidth = Screen.width * 0.05f;
            float scopeHeigth = Screen.height - offset;
            // These assignments change the shared GUI skin, so other IMGUI scroll views drawn with
            // it get the same scrollbar width.
            GUI.skin.verticalScrollbar.fixedWidth = scopeWidth;
            GUI.skin.verticalScrollbarThumb.fixedWidth = scopeWidth;
            GUI.Box(new Rect(0, offset, Screen.width, scopeHeigth), string.Empty);

            // Both styles are rebuilt on every call, with white text and word wrap.
            GUIStyle labelsStyle = new GUIStyle
            {
                fontSize = FontSize,
                wordWrap = true,
                normal = { textColor = Color.white },
                active = { textColor = Color.white },
                focused = { textColor = Color.white }
            };

            GUIStyle buttonsStyle = new GUIStyle("button")
            {
                fontSize = FontSize,
                wordWrap = true,
                normal = { textColor = Color.white }
            };

            // Buttons are square, at 20% of screen width. On a 1080 px wide screen that is 216 by
            // 216 px.
            float buttonWidth = Screen.width * 0.2f;
            float buttonHeight = buttonWidth;

            // The area, scroll view and vertical group opened here are closed in reverse order at
            // the end of the method.
            GUILayout.BeginArea(new Rect(0, offset, Screen.width, scopeHeigth));

            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, GUILayout.Width(Screen.width));
            GUILayout.BeginVertical();

            // The scene-specific section is drawn first, and the common section is drawn after it
            // in both scenes.
            if (SceneManager.IsInArcanoid)
            {
                DrawArcanoidCheats(labelsStyle, buttonsStyle, buttonWidth, buttonHeight);
            }
            else
            {
                DrawEpisodeCheats(labelsStyle, buttonsStyle, buttonWidth, buttonHeight);
            }

            DrawCommonCheats(labelsStyle, buttonsStyle, buttonWidth, buttonHeight);

            GUILayout.EndVertical();
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }
    }
}

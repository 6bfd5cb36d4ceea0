using System.Linq;
using UnityEngine;
using Xunit;
namespace Tests {
public class MapDebugTests {
    string _log = ""; void Log(string s) { _log += s + "\n"; }
    [Fact] public void Debug1() {
        using (var g = new TestGame()) {
            Welvalin.Shared.Utils.MonoSingleton<Welvalin.Tutorial.TutorialController>.Instance.FindTutorialByType(Welvalin.Tutorial.TutorialType.LaunchBallAndUsePaddleTutorial).IsComplete = true;
            EpisodeScene.Install();
            var sw0 = new System.IO.StringWriter(); var old0 = System.Console.Out; System.Console.SetOut(sw0);
            Welvalin.Shared.Scripts.Game.SceneManager.LoadEpisode(1);
            Engine.RunUntil(() => EpisodeScene.Controller != null, 600);
            System.Console.SetOut(old0); var t0 = sw0.ToString(); Log("load console: " + string.Join("\n", t0.Split('\n').Where(l => l.Contains("Exception") || l.Contains("Error") || l.Contains("   at ")).Take(60)));
            Engine.Run(5);
            var pm = Shared.Scripts.Panels.PanelsManager.Instance;
            Log("dialogs open " + Welvalin.Shared.Utils.MonoSingleton<Welvalin.Dialogs.DialogsController>.Instance.HasOpenDialogs());
            Log("input disabled " + Welvalin.App.TouchInputSwitcher.IsDisabled());
            Log("queue " + EpisodeScene.Get(pm, "_queue") + " cur " + EpisodeScene.Get(pm, "_curentModalPanel"));
            Log("house1 " + Welvalin.Shared.Scripts.Game.MapManager.GetHouseById(1).Status);
            Log("active panels " + string.Join(",", Object.FindObjectsOfType<Welvalin.Shared.Scripts.Panels.PanelBase>().Select(p => p.GetType().Name)));
            try { EpisodeScene.Controller.SelectLevel(Welvalin.Shared.Scripts.Game.MapManager.GetHouseById(1)); } catch (System.Exception e) { Log(e.ToString()); }
            Log("can " + EpisodeScene.Get(EpisodeScene.Controller, "_canShowLevelStartModal") + " t=" + Time.time + " ts=" + Time.timeScale);
            var sw = new System.IO.StringWriter(); var old = System.Console.Out; System.Console.SetOut(sw);
            Engine.Run(30);
            System.Console.SetOut(old); Log("console: " + sw.ToString().Substring(0, System.Math.Min(3000, sw.ToString().Length)));
            Log("t=" + Time.time);
            var m = EpisodeScene.Panel<Welvalin.UI.StartLevelPopUp.StartLevelModal>();
            Log("modal state " + m.PanelState + " active " + m.gameObject.activeSelf + " queue " + ((System.Collections.ICollection)EpisodeScene.Get(pm, "_queue")).Count);
            Welvalin.UI.StartLevelPopUp.StartLevelModal.Open(Welvalin.Shared.Scripts.Game.MapManager.GetHouseById(1), true);
            Engine.Run(5);
            Log("modal state " + m.PanelState + " active " + m.gameObject.activeSelf);
            Assert.Fail(_log);
        }
    }
}}

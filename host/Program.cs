/*
 * Drives the map scene from the command line and prints what happens. Main hooks EngineHost.Trace
 * to echo every non-log event and remember the latest "scene" text, then registers the map and
 * loads "SelectLv". Each argument is then handled in turn: LV1..LV6 taps a building, a menu method
 * name clicks the matching button, and a popup method name is invoked on an open popup. After each
 * input it runs up to five seconds and reports which popups closed, stayed open or opened. The
 * exit code is 1 if EngineHost recorded any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: sets the engine stand-in going on the map scene, feeds it the taps and menu clicks
/// named on the command line (by default a tap on LV1), presses the buttons of the popups that
/// they open, and prints what the game does.
/// </summary>
public static class Program
{
    /// <summary>
    /// OnHomeClick is not in this list, so btnHome cannot be pressed from the command line.
    /// </summary>
    static readonly string[] Menu = { "OnMenuClick", "OnMusicClick", "OnRateusClick", "OnShopClick", "OnResetClick" };
    static readonly string[] PopUpButtons = { "OnClickOk", "OnClickCancel", "OnClickRateUs", "OnClickBuy", "OnClickVideo", "OnClickClose" };

    /// <summary>The popups that the map can open and that are open now.</summary>
    static List<MonoBehaviour> OpenPopUps()
    {
        return Object.FindObjectsOfType<ConfirmPopUpController>().Cast<MonoBehaviour>()
            .Concat(Object.FindObjectsOfType<RateUsPopUp>()).Concat(Object.FindObjectsOfType<IapPopUp>()).ToList();
    }

    /// <summary>
    /// Confirm popups are named by their question text, all others by their object name.
    /// </summary>
    static string Name(MonoBehaviour popUp)
    {
        var confirm = popUp as ConfirmPopUpController;
        return confirm != null ? confirm.text : popUp.name;
    }

    public static int Main(string[] args)
    {
        string lastScene = null;
        EngineHost.Trace += (category, text) =>
        {
            if (category == "scene") lastScene = text;
            if (category != "log") Console.WriteLine("[" + category + "] " + text);
        };
        MapScene.Register();
        Loading.Create("SelectLv", 0f);
        // Waits up to 10 s for Build to set the manager, then runs 2 more seconds before taking
        // any input.
        EngineHost.RunUntil(() => MapScene.manager != null, 10f);
        EngineHost.RunSeconds(2f);

        if (args.Length == 0) args = new[] { "LV1" };
        foreach (var arg in args)
        {
            Console.WriteLine("> " + arg);
            // Snapshot of the popups open before this input, with their names stored now. That
            // lets closed ones still be named afterwards and new ones be told apart.
            var opened = OpenPopUps().ToDictionary(p => p, Name);
            if (arg.StartsWith("LV"))
            {
                int n;
                // "LV7" parses to 7 and is rejected by the range check, while "LV" alone or "LVx"
                // fails to parse.
                if (!int.TryParse(arg.Substring(2), out n) || n < 1 || n > 6) { Console.WriteLine("no such level: " + arg); continue; }
                MapScene.Tap(MapScene.levels[n].position);
            }
            else if (Menu.Contains(arg))
            {
                // For OnMusicClick the active one of btnMusic and btnMusicOff is chosen, since
                // both are wired to the same handler.
                var button = arg == "OnMenuClick" ? MapScene.menu.btnMenu
                    : arg == "OnRateusClick" ? MapScene.menu.btnRateus
                    : arg == "OnShopClick" ? MapScene.menu.btnShop
                    : arg == "OnResetClick" ? MapScene.menu.btnReset
                    : MapScene.menu.btnMusic.gameObject.activeSelf ? MapScene.menu.btnMusic : MapScene.menu.btnMusicOff;
                if (!MapScene.Click(button)) Console.WriteLine(button.name + " is not clickable now");
            }
            else if (PopUpButtons.Contains(arg))
            {
                // As the popup's editor-wired Button would, on the first open popup with that method.
                var popUp = opened.Keys.FirstOrDefault(p => p.GetType().GetMethod(arg) != null);
                if (popUp == null) { Console.WriteLine("no open popup has " + arg); continue; }
                // GetMethod finds the public method by name, and Invoke with null passes it no
                // arguments.
                popUp.GetType().GetMethod(arg).Invoke(popUp, null);
            }
            else
            {
                Console.WriteLine("unknown input: " + arg + " (LV1..LV6, " + string.Join(", ", Menu.Concat(PopUpButtons)) + ")");
                continue;
            }
            string before = lastScene;
            // Runs up to 5 s, stopping early once a new scene trace containing "not available"
            // arrives after this input.
            EngineHost.RunUntil(() => lastScene != before && lastScene.Contains("not available"), 5f);
            var open = OpenPopUps();
            foreach (var p in opened.Where(o => !open.Contains(o.Key))) Console.WriteLine("[popup] " + p.Value + " closed");
            foreach (var p in open)
                Console.WriteLine("[popup] " + Name(p) + (opened.ContainsKey(p) ? " (still open" : " (open")
                    + (p is ConfirmPopUpController ? ", waiting for an answer)" : ")"));
        }
        foreach (var e in EngineHost.exceptions) Console.WriteLine("exception: " + e);
        // A nonzero exit code signals that at least one exception was recorded during the run.
        return EngineHost.exceptions.Count == 0 ? 0 : 1;
    }
}

using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: sets the engine stand-in going on the map scene, feeds it the taps and menu clicks
/// named on the command line (by default a tap on LV1) and prints what the game does.
/// </summary>
public static class Program
{
    static readonly string[] Menu = { "OnMenuClick", "OnMusicClick", "OnRateusClick", "OnShopClick", "OnResetClick" };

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
        EngineHost.RunUntil(() => MapScene.manager != null, 10f);
        EngineHost.RunSeconds(2f);

        if (args.Length == 0) args = new[] { "LV1" };
        foreach (var arg in args)
        {
            Console.WriteLine("> " + arg);
            if (arg.StartsWith("LV"))
            {
                int n;
                if (!int.TryParse(arg.Substring(2), out n) || n < 1 || n > 6) { Console.WriteLine("no such level: " + arg); continue; }
                MapScene.Tap(MapScene.levels[n].position);
            }
            else if (Menu.Contains(arg))
            {
                var button = arg == "OnMenuClick" ? MapScene.menu.btnMenu
                    : arg == "OnRateusClick" ? MapScene.menu.btnRateus
                    : arg == "OnShopClick" ? MapScene.menu.btnShop
                    : arg == "OnResetClick" ? MapScene.menu.btnReset
                    : MapScene.menu.btnMusic.gameObject.activeSelf ? MapScene.menu.btnMusic : MapScene.menu.btnMusicOff;
                if (!MapScene.Click(button)) Console.WriteLine(button.name + " is not clickable now");
            }
            else
            {
                Console.WriteLine("unknown input: " + arg + " (LV1..LV6, " + string.Join(", ", Menu) + ")");
                continue;
            }
            string before = lastScene;
            EngineHost.RunUntil(() => lastScene != before && lastScene.Contains("not available"), 5f);
            var confirm = Object.FindObjectOfType<ConfirmPopUpController>();
            if (confirm != null) Console.WriteLine("[popup] " + confirm.text + " (open, waiting for an answer)");
        }
        foreach (var e in EngineHost.exceptions) Console.WriteLine("exception: " + e);
        return EngineHost.exceptions.Count == 0 ? 0 : 1;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Shared steps of the tests: the start to the menu and on to the level screen, through Scenes.</summary>
public static class GameStart
{
    /// <summary>Errors the engine logged since the last start: an exception in a message handler is logged, not thrown.</summary>
    public static readonly List<string> Errors = new List<string>();
    static GameStart() { Engine.log = m => { if (m.StartsWith("Error")) Errors.Add(m); }; }

    /// <summary>Starts the program with the least content plus the test's own, and runs to the menu.</summary>
    public static MDGameManager ToMenu(string dataPath = null, params Action[] content)
    {
        Action[] all = new Action[content.Length + 1];
        all[0] = Scenes.MinimalContent;
        content.CopyTo(all, 1);
        Errors.Clear();
        Scenes.Start(dataPath, all);
        if (!Scenes.RunUntil(() => Scenes.GameManager != null && Scenes.GameManager.GameState == MDGameManager.GAME_STATE.menu))
            throw new InvalidOperationException("the game did not reach the menu: " + Scenes.State());
        return Scenes.GameManager;
    }

    /// <summary>As ToMenu, then a press on the menu, to the level screen.</summary>
    public static MDGameManager ToLevelScreen(string dataPath = null, params Action[] content)
    {
        MDGameManager gm = ToMenu(dataPath, content);
        PressOnMenu();
        return gm;
    }

    /// <summary>A mouse press and release on the menu, as the player would, and a frame for each.</summary>
    public static void PressOnMenu()
    {
        Engine.SetMouseButton(0, true, new Vector3(100, 100, 0));
        Engine.Step();
        Engine.SetMouseButton(0, false, new Vector3(100, 100, 0));
        Engine.Step();
    }
}

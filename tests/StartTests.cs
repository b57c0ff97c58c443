/*
 * Starts the game to the menu and level screen, quits with a save, starts again from that save and
 * checks the money carried over.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The start: loader scene, game scene, menu, level screen, quit with a save, and a second start.</summary>
public class StartTests
{
    [Fact]
    public void StartReachesMenuThenLevelAndQuitSavesForTheNextStart()
    {
        GameStart.ToMenu();
        // Read before quitting so the second start gets the same directory.
        string data = Engine.persistentDataPath;
        Assert.True(Scenes.GameManager.uiManager.uiControlMenuNew.gameObject.activeSelf);

        GameStart.PressOnMenu();
        Assert.Equal(MDGameManager.GAME_STATE.level, Scenes.GameManager.GameState);
        Assert.True(Scenes.GameManager.uiManager.uiControlLevel.gameObject.activeSelf);

        MDHelper.GetPlayer().Money = 4321;
        Assert.True(Scenes.Quit());
        Assert.NotEmpty(Directory.GetFiles(data, "*.dat"));

        GameStart.ToMenu(data);
        // Matching 4321 shows the value set before quitting reached the second start.
        Assert.Equal(4321, MDHelper.GetPlayer().Money);
    }
}

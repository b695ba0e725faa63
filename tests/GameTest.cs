/*
 * Base class for the xunit tests. Each test captures console output, writes its own prefs file
 * with level, gems and tutorial flag, and starts the game through Host. Dispose restores the
 * console, deletes the file and fails the test if any logged exception text appears. Test
 * parallelization is turned off because the engine, camera and console are shared across tests.
 * WaitFor polls frames until a condition holds. SolveAndWalk drives a level to its end with
 * auto-solve and a tap on the start tile.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game afresh from its own PlayerPrefs file, as a player with that saved progress would.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string prefs = Path.GetTempFileName();

    /// <summary>
    /// The console is redirected before Start, so every line the game logs lands in output for the
    /// tests and for Dispose to check.
    /// </summary>
    protected GameTest() => Console.SetOut(output);

    /// <summary>The engine writes out a script's exception and goes on, as Unity does: none may have happened.</summary>
    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
        Assert.DoesNotContain("Exception:", output.ToString());
    }

    protected void Start(int level = 0, int gems = 0, bool tutorialDone = true)
    {
        File.WriteAllLines(prefs, new[] { "lastSubmittedLevel=" + level, "gem=" + gems, "firstTutorial=" + (tutorialDone ? 1 : 0) });
        // These static fields keep their values between tests in one process, so they are set back
        // before each start.
        PatternController.randomLevelIndex = 0;
        RateUsController.rateUsFlag = false;
        Host.Start(prefs);
    }

    protected static PatternScript Board => Camera.main.GetComponent<PatternScript>();
    protected static PatternController Pattern => Camera.main.GetComponent<PatternController>();
    protected static CellObject Cell(GameObject tile) => tile.GetComponent<CellObject>();
    protected static CellObject AtPlace(int place) => Cell(Board.allObjects.GetChild(place).gameObject);
    protected static CellObject StartCell => Cell(Board.touchedCells[0]);

    /// <summary>
    /// Skips the first and last road entries, the start and finish, and checks every place between.
    /// For example, with six entries Range(1, 4) checks indices 1 to 4.
    /// </summary>
    protected static bool RoadWhole => Enumerable.Range(1, Board.finalCells.Length - 2)
        .All(i => AtPlace(Board.finalCells[i]).type == Cell(Board.touchedCells[i]).type);

    protected static void WaitFor(Func<bool> done, float seconds = 30)
    {
        // Runs at most seconds * 60 frames, so 30 seconds is 1800 frames. The check after the loop
        // fails the test on timeout.
        for (int i = 0; i < seconds * 60 && !done(); i++) Engine.Frame();
        Assert.True(done());
    }

    protected static void SolveAndWalk()
    {
        Assert.True(Host.Click("AutoSolveButton"));
        // The tap is only sent once the road is whole and the InputController reports itself
        // active.
        WaitFor(() => RoadWhole && Camera.main.GetComponent<InputController>().isActive);
        Host.Wait(0.5f);
        int level = Pattern.lastSubmittedLevel;
        var grid = Board.allObjects;
        Assert.True(Host.Tap(StartCell.row, StartCell.column));
        // Either a changed level number or a replaced grid ends the wait.
        WaitFor(() => Pattern.lastSubmittedLevel != level || Board.allObjects != grid);
        Host.Wait(2);
    }
}

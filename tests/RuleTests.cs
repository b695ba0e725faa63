/*
 * Checks the rules the game depends on. These are how a tile passes the road through, the shape
 * and determinism of a level's road, a broken road not being walked, and pool reuse. They also
 * cover the end of the level list and when the rate panel and interstitials appear. Most tests
 * read the built board through Board, finalCells and touchedCells right after Start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches the game rests on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void CheckRoadPartFollowsTheRoadThroughATile()
    {
        var cell = new GameObject("Cell").AddComponent<CellObject>();
        cell.type = "13";
        // "13" links top and bottom: entering by 3 leaves by 1 and the other way round. Side 2 is
        // not on the tile, so it gives empty. After Reset the type "" fails the length check.
        Assert.Equal(("1", "3", ""), (cell.CheckRoadPart("3"), cell.CheckRoadPart("1"), cell.CheckRoadPart("2")));
        cell.type = "24";
        Assert.Equal("2", cell.CheckRoadPart("4"));
        cell.Reset();
        Assert.Equal("", cell.CheckRoadPart("3"));
    }

    /// <summary>
    /// The only moves between road places: up a row (leaves by 1, enters by 3), right (2 to 4) and
    /// left (4 to 2). With no downward move, the road runs from the bottom row to the top.
    /// </summary>
    static readonly (int row, int column, string exit, string enter)[] Steps = { (-1, 0, "1", "3"), (0, 1, "2", "4"), (0, -1, "4", "2") };

    [Theory]
    [InlineData(0)]
    [InlineData(60)]
    [InlineData(250)]
    public void TheRoadRunsFromBottomToTopJoinedAndShuffledBrokenTheSameForALevel(int level)
    {
        Start(level: level);
        var board = Host.Show();
        var road = Board.finalCells;
        int columns = Board.columnCount;
        // A place divided by the column count is its row, so with 4 columns place 13 is in row 3.
        Assert.Equal(Board.rowCount - 1, road[0] / columns);
        Assert.Equal(0, road[road.Length - 1] / columns);
        Assert.Contains("3", Cell(Board.touchedCells[0]).type);
        Assert.Contains("1", Cell(Board.touchedCells[road.Length - 1]).type);
        for (int i = 0; i + 1 < road.Length; i++)
        {
            // The row check rules out wrapping. With 4 columns, place 7 plus 1 is 8, but 8/4 - 7/4
            // = 1, not 0. Single also requires exactly one move to match.
            var step = Steps.Single(s => road[i + 1] == road[i] + s.row * columns + s.column && road[i + 1] / columns - road[i] / columns == s.row);
            Assert.Contains(step.exit, Cell(Board.touchedCells[i]).type);
            Assert.Contains(step.enter, Cell(Board.touchedCells[i + 1]).type);
        }
        // No place appears twice on the road.
        Assert.Equal(road.Length, road.Distinct().Count());
        Assert.False(RoadWhole);

        // Starting the same level again must give the same board text, so tile types and the
        // shuffle depend only on the level.
        Start(level: level);
        Assert.Equal(board, Host.Show());
    }

    [Fact]
    public void ABrokenRoadDoesNotWalk()
    {
        Start(level: 0);
        // Tapping the start of a broken road leaves the level at 0 and the player on the start,
        // and movement stays active.
        Host.Tap(StartCell.row, StartCell.column);
        Host.Wait(5);
        Assert.Equal(0, Pattern.lastSubmittedLevel);
        Assert.Equal(Board.touchedCells[0].transform.position, GameObject.Find("Player").transform.position);
        Assert.True(Camera.main.GetComponent<MovementController>().isActive);
    }

    [Fact]
    public void EachPoolKeepsItsLastPartAndGrowsFromItsPrefab()
    {
        // At level 150 each pool keeps one child, each road tile has its own Road child, and the
        // map has 36 tiles plus one other child. Ground parts of off-road tiles are all Type1,
        // some with a Wheel and some without.
        Start(level: 150);
        foreach (var name in new[] { "RoadPool", "GroundPool", "StaticPartPool/Type1", "DynamicPartPool/Type1" })
        {
            // The first name part is found with GameObject.Find, and any further parts are walked
            // with Transform.Find.
            var pool = name.Split('/').Skip(1).Aggregate(GameObject.Find(name.Split('/')[0]).transform, (t, child) => t.Find(child));
            Assert.Equal(1, pool.childCount);
        }
        var roads = Board.touchedCells.Select(t => t.transform.Find("Road")).ToList();
        Assert.Equal(roads.Count, roads.Distinct().Count(r => r != null && r.CompareTag("Road")));
        Assert.Equal(36, Pattern.map.childCount - 1);
        var parts = Enumerable.Range(0, 36).Select(AtPlace).Where(c => !Board.touchedCells.Contains(c.gameObject)).Select(c => c.transform.Find("Ground").GetChild(0)).ToList();
        Assert.All(parts, p => Assert.Equal("Type1", p.tag));
        Assert.Contains(parts, p => p.Find("Wheel") != null);
        Assert.Contains(parts, p => p.Find("Wheel") == null);
    }

    [Fact]
    public void FinishingTheLastLevelShowsThePanelAndRandomLevelsAreNotSaved()
    {
        // Finishing level 308 saves the record 309, shows the finish panel and logs the Answers
        // event. Random levels played afterwards leave the saved level at 309.
        Start(level: 308, gems: 200);
        SolveAndWalk();
        Assert.True(GameObject.Find("GameFinishPanel") != null);
        Assert.Equal(309, PlayerPrefs.GetInt(Constants.lastSavedRecord));
        Assert.Contains("Answers Oyun tamamlandı. (309)", output.ToString());

        Assert.True(Host.Click("RandomLevelsButton"));
        Host.Wait(2);
        int level = Pattern.lastSubmittedLevel;
        Assert.InRange(level, 200, 309);
        Assert.Equal(Pattern.currentGridData.rowCount * Pattern.currentGridData.columnCount, Board.allObjects.childCount);
        Assert.True(Board.allObjects.GetComponent<GridObject>().isActive);
        SolveAndWalk();
        Assert.Equal(309, PlayerPrefs.GetInt(Constants.lastSubmittedLevel));
        Assert.InRange(Pattern.lastSubmittedLevel, 200, 309);
    }

    [Theory]
    [InlineData(14, true, false, 0)]
    [InlineData(44, true, false, 0)]
    [InlineData(149, true, false, 0)]
    [InlineData(99, false, false, 0)]
    [InlineData(19, false, true, 0)]
    [InlineData(29, false, true, 0)]
    [InlineData(30, false, false, 0)]
    [InlineData(30, false, true, 121)]
    [InlineData(83, false, true, 0)]
    [InlineData(164, false, true, 0)]
    public void RateUsAndInterstitialsFollowTheLevelReachedAndTheAdTimer(int finished, bool rateUs, bool interstitial, float played)
    {
        // Calls LevelFinish directly after the given play time. Level 30 shows an interstitial
        // only after 121 s, so interstitials depend on elapsed time as well as on the level
        // reached.
        Start(level: finished);
        Host.Wait(played);
        Pattern.LevelFinish();
        Host.Wait(1);
        var panel = GameObject.Find("RateUsPanel").GetComponent<RateUsController>().rateUsPanel;
        Assert.Equal(rateUs, panel.gameObject.activeSelf);
        Assert.Equal(interstitial, output.ToString().Contains("Admost: interstitial shown"));
    }
}

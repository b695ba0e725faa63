/*
 * Runs whole features the way a player would, using Host taps, drags, clicks and waits over a real
 * frame loop. It then checks the scene objects, the PlayerPrefs values, the gem count and the
 * logged output. Most tests go through GameTest.Start with saved progress. The splash test and the
 * helper test set up the engine themselves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Each part of the game driven as a player does.</summary>
public class PlayTests : GameTest
{
    static Transform Find(string name) => GameObject.Find(name).transform;

    [Fact]
    public void SplashFadesTheLogoInAndOpensTheGame()
    {
        // Sets up the engine by hand with no prefs path instead of calling Start, so the splash
        // can be checked before its switch to the game scene.
        Engine.Reset();
        PlayerPrefs.path = null;
        Scenes.Register();
        SceneManager.LoadScene(0);
        var logo = Find("Logo").GetComponent<Image>();
        Host.Wait(1.1f);
        // After 1.1 s the logo is fully opaque and the game controller does not exist yet. After
        // one more second the splash is gone and the controller is there.
        Assert.Equal(1, logo.color.a);
        Assert.True(GameController.instance == null);
        Host.Wait(1);
        Assert.Null(GameObject.Find("Splash"));
        Assert.True(GameController.instance != null);
    }

    [Fact]
    public void ALevelOpensFromTheSavedProgress()
    {
        Start(level: 12);
        Assert.Equal("12", Pattern.levelIndexText.text);
        Assert.Equal(16, Board.allObjects.childCount);
        // The player is placed on the start tile.
        Assert.Equal(Board.touchedCells[0].transform.position, Find("Player").position);
        Assert.Contains(" S", Host.Show());
    }

    [Fact]
    public void DraggingSwapsMovableTilesAndSendsOtherDropsBack()
    {
        Start(level: 0);
        // Movable and locked tiles are picked from the first 12 places of level 0. The start tile
        // is excluded from the locked choice.
        var movable = Enumerable.Range(0, 12).Select(AtPlace).Where(c => !c.isStaticPart).ToList();
        var locked = Enumerable.Range(0, 12).Select(AtPlace).First(c => c.isStaticPart && c.gameObject != Board.touchedCells[0]);
        CellObject first = movable[0], second = movable[1];
        int firstPlace = first.siblingIndex, secondPlace = second.siblingIndex;

        // Dropping one movable tile on another swaps their sibling places and their gridMatrix
        // entries.
        Assert.True(Host.Drag(first.row, first.column, second.row, second.column));
        Assert.Same(first, AtPlace(secondPlace));
        Assert.Same(second, AtPlace(firstPlace));
        Assert.Equal(Board.gridMatrix[second.row, second.column], second.gameObject);

        // A drop on a locked tile and a drop off the board at (-3, 7) both leave the tile in its
        // place. It is back at its target position with its collider enabled again.
        Host.Drag(first.row, first.column, locked.row, locked.column);
        Host.Drag(first.row, first.column, -3, 7);
        Assert.Same(first, AtPlace(secondPlace));
        Assert.Equal(AtPlace(secondPlace).targetPosition, first.transform.position);
        Assert.True(first.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void AWholeRoadIsWalkedCoinsBecomeGemsAndTheNextLevelSlidesIn()
    {
        // With 100 gems the test expects the gem count to end at exactly 5 per coin after
        // auto-solve and the walk.
        Start(level: 0, gems: 100);
        int coins = GameController.instance.activeCoinObjects.Count;
        var grid = Board.allObjects;
        SolveAndWalk();
        Assert.True(coins > 0);
        Assert.Equal(5 * coins, GameController.instance.targetGemCount);
        // The saved level moves to 1, the map returns to the origin, and the old grid goes back to
        // the pool stripped of its road and ground children.
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.lastSubmittedLevel));
        Assert.Equal(Vector3.zero, Pattern.map.position);
        Assert.NotSame(grid, Board.allObjects);
        Assert.Same(Pattern.gridPool, grid.parent);
        Assert.Equal(0, Pattern.nextMap.childCount);
        Assert.DoesNotContain(Enumerable.Range(0, grid.childCount).Select(grid.GetChild), t => t.Find("Road") != null || t.Find("Ground").childCount > 0);
    }

    [Fact]
    public void AHintPlacesAndLocksOneTileFor25Gems()
    {
        // 24 gems buys no hint and the count stays the same. With 25, exactly one road tile is
        // locked in its final place with the right type, and the count drops to 0.
        Start(level: 0, gems: 24);
        Host.Click("CopyButton");
        Assert.DoesNotContain(Board.touchedCells, t => Cell(t).isCopyObject);
        Assert.Equal(24, GameController.instance.targetGemCount);

        Start(level: 0, gems: 25);
        Host.Click("CopyButton");
        var locked = Board.touchedCells.Select(Cell).Single(c => c.isCopyObject);
        Assert.True(locked.isStaticPart);
        // IndexOf gives -1 for a place off the road and 0 for the start, so a value above 0 means
        // a real road tile was placed.
        int roadIndex = System.Array.IndexOf(Board.finalCells, locked.siblingIndex);
        Assert.True(roadIndex > 0);
        Assert.Equal(Cell(Board.touchedCells[roadIndex]).type, locked.type);
        Assert.Same(locked, AtPlace(locked.siblingIndex));
        Assert.Equal(0, GameController.instance.targetGemCount);
        Assert.Equal("0", GameController.instance.gemText.text);
    }

    [Fact]
    public void AutoSolvePlacesEveryTileFor100Gems()
    {
        // Auto-solve takes 100 of the 130 gems, which leaves 30.
        Start(level: 3, gems: 130);
        Assert.False(RoadWhole);
        Host.Click("AutoSolveButton");
        WaitFor(() => RoadWhole);
        Assert.Equal(30, GameController.instance.targetGemCount);
    }

    [Fact]
    public void TheTutorialShowsADragThenATapUntilTheFirstRoadIsWalked()
    {
        Start(level: 0, gems: 100, tutorialDone: false);
        var hand = Find("TutorialHand");
        Assert.Equal(0.8f, hand.localScale.x, 3);
        Assert.True(hand.GetChild(0).GetComponent<SpriteRenderer>().color.a > 0);
        Host.Click("AutoSolveButton");
        // Once the road is whole the hand moves onto the start tile within 6 s, which prompts the
        // tap. The tutorial flag stays 0 until the road has been walked.
        WaitFor(() => RoadWhole && hand.position == Board.touchedCells[0].transform.position, 6);
        Assert.Equal(0, PlayerPrefs.GetInt(Constants.firstTutorial));
        Host.Tap(StartCell.row, StartCell.column);
        WaitFor(() => Pattern.lastSubmittedLevel == 1);
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.firstTutorial));
        Host.Wait(1);
        Assert.Equal(0, hand.GetChild(0).GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void AfterTheLastLevelTheFinishPanelOffersRandomLevels()
    {
        // At level 309 no grid is built and the finish panel is shown. Its random-levels button
        // loads a level between 200 and 309 with the player on its start.
        Start(level: 309);
        Assert.True(Find("GameFinishPanel").gameObject.activeSelf);
        Assert.Null(Board.allObjects);
        Assert.True(Host.Click("RandomLevelsButton"));
        Assert.Null(GameObject.Find("GameFinishPanel"));
        Assert.InRange(Pattern.lastSubmittedLevel, 200, 309);
        Assert.Equal(Board.touchedCells[0].transform.position, Find("Player").position);
    }

    [Fact]
    public void RateUsShowsAtLevel15AndRatingAbove3OpensTheStorePage()
    {
        // Finishing level 14 opens the rate panel at full scale. Four stars and Rate log an
        // OpenURL line and set the rateUs flag.
        Start(level: 14, gems: 100);
        int coins = GameController.instance.activeCoinObjects.Count;
        SolveAndWalk();
        var panel = Find("RateUsPanel").GetComponent<RateUsController>().rateUsPanel;
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(1, panel.localScale.x);
        Host.Click("Star4");
        Host.Click("RateButton");
        Assert.Contains("OpenURL market://details?id=com.torvidex.roadhero", output.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.rateUs));
        Assert.Equal(100 + 5 * coins, GameController.instance.targetGemCount);
    }

    [Fact]
    public void AnInterstitialShowsAfterLevel20IsReached()
    {
        // Finishing level 19 logs an interstitial.
        Start(level: 19, gems: 100);
        SolveAndWalk();
        Assert.Contains("Admost: interstitial shown", output.ToString());
    }

    [Fact]
    public void TheRewardCharacterComesAfter100SecondsAndWatchingGives100Gems()
    {
        Start(level: 1);
        var character = (RectTransform)Find("RewardCharacter");
        // At 95 s the character is still off screen at -200, and by 115 s it has slid in to 0. The
        // click gives 100 gems, which are also saved.
        Host.Wait(95);
        Assert.Equal(-200, character.anchoredPosition.x);
        Host.Wait(20);
        Assert.Equal(0, character.anchoredPosition.x);
        Host.Click("RewardCharacter");
        Assert.Equal(100, GameController.instance.targetGemCount);
        Assert.Equal(100, PlayerPrefs.GetInt(Constants.gem));
    }

    [Fact]
    public void ClosingTheRewardCharacterHidesItUntilTheGameIsOpenedAgain()
    {
        Start(level: 1);
        var character = (RectTransform)Find("RewardCharacter");
        // Closing the character at 115 s keeps it off screen for the next 30 s and gives no gems.
        Host.Wait(115);
        Host.Click("CloseButton");
        Host.Wait(30);
        Assert.Equal(-200, character.anchoredPosition.x);
        Assert.Equal(0, GameController.instance.targetGemCount);
    }

    [Fact]
    public void TheStoreShowsPricesAndRefusesToSell()
    {
        Start(level: 1);
        // The price label joins price and currency code. BuyButton3 buys product index 2, so
        // buttons count from 1 and products from 0. The purchase is refused and gems do not
        // change.
        Assert.Equal("0.99 USD", Find("BuyButton1").Find("Price").GetComponent<Text>().text);
        Assert.True(Host.Click("BuyButton3"));
        Assert.Contains("Purchase of product 2 (com.torvidex.roadhero.gems5000) refused: not paid", output.ToString());
        Assert.Equal(0, GameController.instance.targetGemCount);
    }

    [Fact]
    public void SoundAndMusicButtonsSwitchSoundsAndMusic()
    {
        Start(level: 1);
        var music = MusicManager.instance.GetComponent<AudioSource>();
        // The first click starts the music and the second stops it. The sound button toggles
        // SoundManager.isActive in the same way.
        Host.Click("MusicButton");
        Assert.True(music.isPlaying);
        Assert.Contains("play music", output.ToString());
        Host.Click("MusicButton");
        Assert.False(music.isPlaying);
        Host.Click("SoundButton");
        Assert.True(SoundManager.isActive);
        Host.Click("SoundButton");
        Assert.False(SoundManager.isActive);
    }

    [Fact]
    public void TheThemeSetsRoadAndHintButtonSprites()
    {
        // At level 10 every road sprite name ends in 1. The start tile uses one of the three start
        // shapes, and the hint button's first part matches.
        Start(level: 10);
        var roadSprites = Board.touchedCells.Select(t => t.transform.Find("Road").GetComponent<SpriteRenderer>().sprite.name).ToList();
        Assert.All(roadSprites, name => Assert.EndsWith("1", name));
        Assert.Contains(roadSprites[0], new[] { "verticalStart1", "left2DownStart1", "right2DownStart1" });
        Assert.Equal("hintButtonFirstSprites1", Find("CopyButton").Find("AnimationOrigin").Find("Part1").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void AGridWiderThanTheScreenZoomsTheCameraOut()
    {
        // After one second the camera's orthographic size for level 150 is expected to be 5.6, to
        // three decimals.
        Start(level: 150);
        Host.Wait(1);
        Assert.Equal(5.6f, Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void MainFunctionsCopyComponentAndSeededShuffle()
    {
        // Needs no scene. CopyComponent puts a new component with the same field values on another
        // object, and Shuffle with seed 7 gives the same non-identity order both times.
        Engine.Reset();
        var original = new GameObject("Original").AddComponent<CellObject>();
        original.type = "24";
        original.row = 3;
        var copy = MainFunctions.CopyComponent(original, new GameObject("Copy"));
        Assert.Equal(("24", 3), (copy.type, copy.row));
        Assert.NotSame(original, copy);

        List<int> first = Enumerable.Range(0, 20).ToList(), second = Enumerable.Range(0, 20).ToList();
        first.Shuffle(7);
        second.Shuffle(7);
        Assert.Equal(first, second);
        Assert.NotEqual(Enumerable.Range(0, 20), first);
    }
}

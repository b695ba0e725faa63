/*
 * Builds the scenes in code: the splash as scene 0 and the game as scene 1, each as a builder that
 * SceneManager runs by index, so Register must run before either scene is loaded. The game builder
 * puts every controller on the main camera, so any script that calls Camera.main.GetComponent
 * finds the others there. It then fills the grid pool, keeps prefabs under an inactive root and
 * wires pools, texts, buttons and panels into the fields the controllers read. Set reaches
 * non-public fields by reflection, so a field name that doesn't match makes GetField return null
 * and SetValue throw.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The host's part of Unity's scenes, which are not written: each object, field and button wiring that src/ uses.</summary>
public static class Scenes
{
    /// <summary>
    /// Board sizes as (rows, columns); BuildGame makes two pooled grids of each size, twelve in
    /// all, named like Grid5x4.
    /// </summary>
    public static readonly (int rows, int columns)[] GridSizes = { (4, 3), (4, 4), (5, 4), (5, 5), (6, 5), (6, 6) };

    /// <summary>
    /// The builder array is indexed by scene number, so these two slots line up with LoadScene(0)
    /// and LoadScene(1).
    /// </summary>
    public static void Register()
    {
        SceneManager.builders[0] = BuildSplash;
        SceneManager.builders[1] = BuildGame;
    }

    /// <summary>
    /// With no parent the object stays at the scene root.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    /// <summary>Sets a field the way the editor would, private [SerializeField] ones included.</summary>
    static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);

    /// <summary>
    /// Three sprites named after the field plus an index 0 to 2, for example horizontal0,
    /// horizontal1 and horizontal2.
    /// </summary>
    static Sprite[] Themed(string name) => Enumerable.Range(0, 3).Select(i => new Sprite(name + i)).ToArray();

    static Button MakeButton(string name, Transform parent, UnityAction onClick)
    {
        // A button gets a RectTransform and an Image beside the Button; Host.Click invokes onClick
        // directly, so the listener added here is what a click runs.
        var button = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Text MakeText(string name, Transform parent) => Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();

    static GameObject MakeCamera()
    {
        // The MainCamera tag is what lets Camera.main find this object; z -10 puts it in front of
        // the board, which sits at z 0.
        var camera = Make("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    static void BuildSplash()
    {
        MakeCamera();
        var splash = Make("Splash").AddComponent<Splash>();
        splash.logo = Make("Logo", splash.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        // The logo starts fully transparent; Host.Start prints its alpha after one second to show
        // how far it has faded in.
        splash.logo.color = new Color(1, 1, 1, 0);
    }

    static void BuildGame()
    {
        // Every game controller shares this one object, which is why they find each other with
        // GetComponent.
        var camera = MakeCamera();
        camera.AddComponent<GridDataCollection>();
        var game = camera.AddComponent<GameController>();
        var pattern = camera.AddComponent<PatternController>();
        var patternScript = camera.AddComponent<PatternScript>();
        var movement = camera.AddComponent<MovementController>();
        var input = camera.AddComponent<InputController>();
        var ui = camera.AddComponent<UIController>();
        // A cell width of 1 matches the one-unit spacing that the grid cells below are built with.
        camera.AddComponent<ResolationController>().cellWidth = 1;
        var spriteMap = camera.AddComponent<SpriteMap>();

        pattern.map = Make("Map").transform;
        pattern.nextMap = Make("NextMap").transform;
        pattern.gridPool = Make("GridPool").transform;
        // The pool sits at x 50, away from the board around the origin, so pooled grids are kept
        // off the visible board.
        pattern.gridPool.position = new Vector3(50, 0, 0);
        // SelectMany yields each size twice, (4, 3), (4, 3), (4, 4), (4, 4) and so on, giving
        // twelve grids.
        foreach (var (rows, columns) in GridSizes.SelectMany(size => new[] { size, size }))
        {
            var grid = Make("Grid" + rows + "x" + columns, pattern.gridPool, typeof(GridObject));
            for (int i = 0; i < rows * columns; i++)
            {
                var cell = Make("Cell", grid.transform, typeof(CellObject), typeof(BoxCollider2D), typeof(SortingGroup), typeof(Image));
                // Cells are laid out row by row, row 0 on top, centred on the grid. In a 4x3 grid
                // i 0 sits at (-1, 1.5) and i 5, which is row 1 and column 2, at (1, 0.5).
                // PatternScript takes child index as place index, row * columns + column.
                cell.transform.localPosition = new Vector3(i % columns - (columns - 1) / 2f, (rows - 1) / 2f - i / columns, 0);
                cell.GetComponent<SortingGroup>().sortingOrder = 1;
                // PatternScript finds this child by the name Ground to colour it and to hang parts
                // under it.
                Make("Ground", cell.transform, typeof(SpriteRenderer));
            }
            // Grids wait inactive in the pool until one is taken for a level.
            grid.SetActive(false);
        }

        // Prefabs sit under an inactive root, as assets do outside the scene: they never wake and are never found.
        var prefabs = Make("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        // Road pieces carry the Road tag; each pool gets its prefab field set and one instance as
        // a child.
        var roadPrefab = MakePart("Road", prefabs, "Road");
        MakePool<RoadPool>("RoadPool", "roadPrefab", roadPrefab);
        var groundPrefab = MakePart("Ground", prefabs, "Untagged");
        MakePool<GroundPool>("GroundPool", "groundPrefab", groundPrefab);
        // Only the static parts get Wheel and Light children, which hold the StaticWheel and
        // StaticLight animations.
        MakeTypedPool<StaticPartPool>("StaticPartPool", "randomStaticPartsType", prefabs, true);
        MakeTypedPool<DynamicPartPool>("DynamicPartPool", "randomDynamicPartsType", prefabs, false);
        // PatternScript.CreateCoins instantiates this prefab on the road tiles.
        game.coinPrefab = MakePart("Coin", prefabs, "Untagged");

        movement.player = Make("Player").transform;
        // The Bunny child holds the CharacterAnimator, which calls back into MovementController
        // every frame.
        Make("Bunny", movement.player, typeof(SpriteRenderer), typeof(Animator), typeof(CharacterAnimator));
        Make("Effect", movement.player, typeof(ParticleSystem));
        movement.partEffects = Make("PartEffects").transform;
        // Three particle systems for the part effects.
        for (int i = 0; i < 3; i++) Make("PartEffect", movement.partEffects, typeof(ParticleSystem));
        movement.movementSpeed = 3;
        // PatternScript.MapInPlace places the exit just above the finish tile.
        patternScript.exitObject = Make("Exit", null, typeof(SpriteRenderer)).transform;

        input.patternScript = patternScript;
        input.tutorialObject = Make("TutorialHand", null, typeof(GuideHandController)).transform;
        // The hand sprite starts at alpha 0, and the selection and drop markers below start
        // inactive.
        Make("Hand", input.tutorialObject, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        input.selectionImage = Make("Selection", null, typeof(SpriteRenderer));
        input.dropStateImage = Make("DropState", null, typeof(SpriteRenderer));
        input.selectionImage.SetActive(false);
        input.dropStateImage.SetActive(false);

        var canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        pattern.levelTextTitle = MakeText("LevelTitle", canvas);
        pattern.levelTextTitle.text = "Level";
        pattern.levelIndexText = MakeText("LevelText", canvas);
        game.gemText = MakeText("GemText", canvas);
        // The combo banner lives on the canvas and is slid by ComboSlide.
        pattern.comboObject = Make("Combo", canvas, typeof(RectTransform), typeof(ComboSlide)).transform;
        ((RectTransform)pattern.comboObject).anchoredPosition = new Vector2(1200, 0);

        // Under each power-up button an AnimationOrigin holds the image parts: Part1 and Part2 for
        // copy, PartImage for auto-solve.
        game.copyButton = MakeButton("CopyButton", canvas, game.CopyButtonClick);
        var origin = Make("AnimationOrigin", game.copyButton.transform, typeof(RectTransform)).transform;
        Make("Part1", origin, typeof(RectTransform), typeof(Image));
        Make("Part2", origin, typeof(RectTransform), typeof(Image));
        game.autoSolveButton = MakeButton("AutoSolveButton", canvas, game.AutoSolveButtonClick);
        Make("PartImage", Make("AnimationOrigin", game.autoSolveButton.transform, typeof(RectTransform)).transform, typeof(RectTransform), typeof(Image));
        MakeButton("SoundButton", canvas, ui.SoundButton);
        MakeButton("MusicButton", canvas, ui.MusicButton);
        // The finish panel holds the random-levels button and stays hidden until UIController
        // shows it.
        ui.gameFinishPanel = Make("GameFinishPanel", canvas, typeof(RectTransform));
        MakeButton("RandomLevelsButton", ui.gameFinishPanel.transform, ui.PlayRandomLevels);
        ui.gameFinishPanel.SetActive(false);

        spriteMap.patternScript = patternScript;
        spriteMap.gameController = game;
        // Each public Sprite[] field of SpriteMap gets its three sprites by reflection, so a new
        // field of that type is filled without a change here.
        foreach (var field in typeof(SpriteMap).GetFields().Where(f => f.FieldType == typeof(Sprite[])))
            field.SetValue(spriteMap, Themed(field.Name));

        BuildRateUs(canvas, game);
        var reward = BuildRewardVideo(canvas);
        BuildSound();
        BuildStore();
        var admost = Make("Admost", null, typeof(AdmostController)).GetComponent<AdmostController>();
        // A rewarded ad pays out through RewardVideoController, which is why BuildRewardVideo
        // returns it.
        admost.onRewarded.AddListener(reward.GetRewardVideoCoins);
    }

    static GameObject MakePart(string name, Transform parent, string tag)
    {
        // A part is a lone sprite object; its tag is Road, Untagged or Type1 to Type3.
        var part = Make(name, parent, typeof(SpriteRenderer));
        part.tag = tag;
        return part;
    }

    static void MakePool<T>(string name, string prefabField, GameObject prefab) where T : MonoBehaviour
    {
        var pool = Make(name, null, typeof(T));
        Set(pool.GetComponent<T>(), prefabField, prefab);
        // The single starting instance is renamed to drop the (Clone) suffix that Instantiate
        // adds.
        UnityEngine.Object.Instantiate(prefab, pool.transform).name = prefab.name;
    }

    /// <summary>A pool of three themes: children tagged Type1-3, each with one part and a prefab to grow from.</summary>
    static void MakeTypedPool<T>(string name, string prefabsField, Transform prefabs, bool isStatic) where T : MonoBehaviour
    {
        var pool = Make(name, null, typeof(T));
        // One pass for each of the three themes. For StaticPartPool, pass 2 makes prefab
        // StaticPart2, tagged Type2, and puts it into field randomStaticPartsType2 as a one-item
        // array.
        for (int type = 1; type <= 3; type++)
        {
            var prefab = MakePart(name.Replace("Pool", "") + type, prefabs, "Type" + type);
            if (isStatic)
            {
                Make("Wheel", prefab.transform, typeof(SpriteRenderer), typeof(StaticWheel));
                Make("Light", prefab.transform, typeof(SpriteRenderer), typeof(StaticLight));
            }
            Set(pool.GetComponent<T>(), prefabsField + type, new[] { prefab });
            var container = Make("Type" + type, pool.transform);
            container.tag = "Type" + type;
            // Each Type container also starts with one instance of its theme's part.
            UnityEngine.Object.Instantiate(prefab, container.transform).name = prefab.name;
        }
    }

    static void BuildRateUs(Transform canvas, GameController game)
    {
        // The rate panel starts hidden: the mask is clear and ignores raycasts, the panel is
        // squeezed to zero width and, at the end, deactivated.
        var rateUs = Make("RateUsPanel", canvas, typeof(RectTransform), typeof(RateUsController)).GetComponent<RateUsController>();
        rateUs.mask = Make("Mask", rateUs.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        rateUs.mask.color = new Color(0, 0, 0, 0);
        rateUs.mask.raycastTarget = false;
        rateUs.rateUsPanel = Make("Panel", rateUs.transform, typeof(RectTransform)).transform;
        rateUs.rateUsPanel.localScale = new Vector3(0, 1, 1);
        rateUs.stars = Make("Stars", rateUs.rateUsPanel, typeof(RectTransform)).transform;
        for (int i = 1; i <= 5; i++)
        {
            // The loop variable is copied so each lambda keeps its own star number; capturing i
            // itself would give every star the value left after the loop, 6.
            int star = i;
            Make("Fill", MakeButton("Star" + i, rateUs.stars, () => rateUs.SetRateUsPanel(star)).transform, typeof(RectTransform), typeof(Image));
        }
        MakeButton("RateButton", rateUs.rateUsPanel, rateUs.Rate);
        MakeButton("LaterButton", rateUs.rateUsPanel, () => rateUs.SetRateUsPanelState(false));
        rateUs.rateUsPanel.gameObject.SetActive(false);
    }

    static RewardVideoController BuildRewardVideo(Transform canvas)
    {
        // The character button opens the reward video from x -200, and its close button starts at
        // scale zero.
        var reward = Make("RewardVideo", canvas, typeof(RectTransform), typeof(RewardVideoController)).GetComponent<RewardVideoController>();
        var character = MakeButton("RewardCharacter", reward.transform, reward.WatchRewardVideo);
        reward.character = character.transform;
        ((RectTransform)reward.character).anchoredPosition = new Vector2(-200, 0);
        MakeButton("CloseButton", reward.character, reward.CloseRewardCharacter).transform.localScale = Vector3.zero;
        return reward;
    }

    static void BuildSound()
    {
        var sound = Make("SoundManager", null, typeof(AudioSource), typeof(SoundManager)).GetComponent<SoundManager>();
        // Index order is used: CollectCoin plays index 0, the coin clip.
        sound.sounds = new[] { new AudioClip("coin"), new AudioClip("swap") };
        var music = Make("MusicManager", null, typeof(AudioSource), typeof(MusicManager)).GetComponent<MusicManager>();
        music.musics = new[] { new AudioClip("music") };
    }

    static void BuildStore()
    {
        // The store's buttons, price texts, product ids and prices are matched by index 0 to 2, so
        // the arrays must stay the same length and order.
        var storeCanvas = Make("StoreCanvas", null, typeof(RectTransform), typeof(StoreCanvasSingleton), typeof(StoreController));
        var store = storeCanvas.GetComponent<StoreController>();
        store.buyButtons = new Button[3];
        store.itemPrizes = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            store.buyButtons[i] = Make("BuyButton" + (i + 1), storeCanvas.transform, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            store.itemPrizes[i] = MakeText("Price", store.buyButtons[i].transform);
        }
        var purchases = Make("InAppOperations", null, typeof(InAppPurchaseController)).GetComponent<InAppPurchaseController>();
        purchases.productIds = new[] { "com.torvidex.roadhero.gems500", "com.torvidex.roadhero.gems1500", "com.torvidex.roadhero.gems5000" };
        purchases.prices = new[] { 0.99m, 2.99m, 7.99m };
        purchases.currencyCode = "USD";
    }
}

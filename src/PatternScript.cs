/*
 * Builds one level on a pooled grid. It records each cell's slot, lays a random road from the
 * bottom row to the top row, fills the other cells with movable or fixed parts and puts coins on
 * every second inner road tile. It then shuffles the movable tiles so the road is broken. The
 * level number seeds the layout and the shuffle. touchedCells keeps the road tiles from start to
 * finish and finalCells their place indexes, and later code relies on both. When the map is still
 * above y 0, the last steps wait until it has come down.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PatternScript : MonoBehaviour
{
    [Header("Road Sprites")]
    public Sprite horizontal, vertical, left2Up, right2Up, left2Down, right2Down;
    public Sprite multipleImage, plusImage, verticalFinish, left2UpFinish, right2UpFinish;
    public Sprite verticalStart, left2DownStart, right2DownStart;

    [Header("Level Objects")]
    public Transform allObjects, exitObject;
    /// <summary>
    /// gridMatrix[row, column] holds the tile now standing at that place; MoveToPlace keeps it
    /// current.
    /// </summary>
    public GameObject[,] gridMatrix;
    public List<GameObject> touchedCells = new List<GameObject>();
    /// <summary>
    /// Place index, row * columnCount + column, of each road tile in order. Before the shuffle this
    /// is also the tile's child index.
    /// </summary>
    public int[] finalCells;
    public int rowCount, columnCount;

    /// <summary>
    /// The two greens alternate by the parity of row + column, giving a checkerboard.
    /// </summary>
    private readonly Color firstGroundColor = new Color(0.56f, 0.78f, 0.36f), secondGroundColor = new Color(0.47f, 0.7f, 0.3f);

    public void Init(Transform mapObject, int level)
    {
        GridData gridData = GetComponent<PatternController>().currentGridData;
        GetComponent<SpriteMap>().RefreshRoadSprites(gridData.type);

        rowCount = gridData.rowCount;
        columnCount = gridData.columnCount;
        // The map's first child is the grid, whose cells are its children in row-major order.
        allObjects = mapObject.GetChild(0);
        gridMatrix = new GameObject[rowCount, columnCount];
        Vector3[] places = new Vector3[allObjects.childCount];

        for (int i = 0; i < allObjects.childCount; i++)
        {
            CellObject cellObject = allObjects.GetChild(i).GetComponent<CellObject>();
            places[i] = cellObject.transform.position;
            // Places are read from the cells' starting positions, so before the shuffle child i
            // stands at place i.
            MoveToPlace(cellObject, i, places);
        }

        // One Random feeds CreateRoad and then CreateParts, so changing the order of the calls or
        // the number of draws changes every level's layout.
        System.Random random = new System.Random(level);
        CreateRoad(random);
        CreateParts(random, gridData.type);
        CreateCoins();

        for (int i = 0; i < places.Length; i++)
        {
            // The ground pieces belong to the map and not to a cell, so they stay put when tiles
            // are shuffled.
            Transform groundPart = GroundPool.instance.GetGroundPart().transform;
            groundPart.SetParent(mapObject);
            groundPart.position = places[i];
        }

        ShuffleCells(level, places);

        if (mapObject.position.y > 0)
        {
            StartCoroutine(WaitForMap(mapObject));
        }
        else
        {
            MapInPlace();
        }
    }

    //the road from a random column of the bottom row up, left or right until it leaves the top row
    private void CreateRoad(System.Random random)
    {
        List<int> road = new List<int>();
        List<string> types = new List<string>();
        // The road starts in the bottom row and is entered from side 3, the bottom.
        int row = rowCount - 1, column = random.Next(columnCount);
        string enter = "3";

        while (row >= 0)
        {
            road.Add(row * columnCount + column);
            // 0 goes up. 1 goes left and 2 goes right, unless that would head back through the
            // side the road came in by or leave the board, in which case it goes up. The road
            // never turns back, so within a row it runs one way until it goes up, and the loop
            // ends once it goes up out of row 0.
            int direction = random.Next(3);
            string exit = "1";
            if (direction == 1 && enter != "4" && column > 0)
            {
                exit = "4";
            }
            else if (direction == 2 && enter != "2" && column < columnCount - 1)
            {
                exit = "2";
            }
            // The side digits are stored in ascending order, so entering by 4 and leaving by 1
            // gives 14. The first tile always contains 3 and the last always contains 1, which is
            // what GetRoadSprite's start and finish cases depend on.
            types.Add(string.CompareOrdinal(enter, exit) < 0 ? enter + exit : exit + enter);

            switch (exit)
            {
                case "1":
                    row--;
                    enter = "3";
                    break;
                case "2":
                    column++;
                    enter = "4";
                    break;
                default:
                    column--;
                    enter = "2";
                    break;
            }
        }

        finalCells = road.ToArray();
        touchedCells.Clear();
        for (int i = 0; i < road.Count; i++)
        {
            CellObject cellObject = allObjects.GetChild(road[i]).GetComponent<CellObject>();
            cellObject.type = types[i];
            // The start and finish tiles are fixed; inner road tiles stay movable so the shuffle
            // can break the road.
            cellObject.isStaticPart = i == 0 || i == road.Count - 1;
            touchedCells.Add(cellObject.gameObject);

            GameObject roadPart = RoadPool.instance.GetRoadPart();
            roadPart.transform.SetParent(cellObject.transform);
            roadPart.transform.localPosition = Vector3.zero;
            roadPart.GetComponent<SpriteRenderer>().sprite = GetRoadSprite(types[i], i == 0, i == road.Count - 1);
            roadPart.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    private Sprite GetRoadSprite(string type, bool start, bool finish)
    {
        // Start types are 13, 34 or 23, so the default here is 23. Finish types are 13, 14 or 12.
        if (start)
        {
            return type == "13" ? verticalStart : type == "34" ? left2DownStart : right2DownStart;
        }
        if (finish)
        {
            return type == "13" ? verticalFinish : type == "14" ? left2UpFinish : right2UpFinish;
        }

        switch (type)
        {
            case "24": return horizontal;
            case "13": return vertical;
            case "14": return left2Up;
            case "12": return right2Up;
            case "34": return left2Down;
            default: return right2Down;
        }
    }

    //off the road about one tile in three can't be moved
    private void CreateParts(System.Random random, int theme)
    {
        for (int i = 0; i < allObjects.childCount; i++)
        {
            // Road places are skipped, so only off-road cells get a part.
            if (System.Array.IndexOf(finalCells, i) >= 0)
            {
                continue;
            }

            CellObject cellObject = allObjects.GetChild(i).GetComponent<CellObject>();
            cellObject.isStaticPart = random.Next(3) == 0;
            GameObject part = cellObject.isStaticPart ? StaticPartPool.instance.GetStaticPart(theme) : DynamicPartPool.instance.GetDynamicPart(theme);
            // Parts hang under the cell's Ground child.
            part.transform.SetParent(cellObject.transform.Find("Ground"));
            part.transform.localPosition = Vector3.zero;
        }
    }

    private void CreateCoins()
    {
        // Odd indexes between start and finish get coins: a six-tile road gets coins on tiles 1
        // and 3.
        for (int i = 1; i < touchedCells.Count - 1; i += 2)
        {
            GameObject coin = Instantiate(GameController.instance.coinPrefab, touchedCells[i].transform);
            coin.transform.localPosition = Vector3.zero;
            GameController.instance.activeCoinObjects.Add(coin);
        }
    }

    //movable tiles change places until the road is broken
    private void ShuffleCells(int level, Vector3[] places)
    {
        // movableCells[i] stands at movablePlaces[i]; after the shuffle it goes to order[i].
        List<CellObject> movableCells = new List<CellObject>();
        List<int> movablePlaces = new List<int>();
        for (int i = 0; i < allObjects.childCount; i++)
        {
            CellObject cellObject = allObjects.GetChild(i).GetComponent<CellObject>();
            if (!cellObject.isStaticPart)
            {
                movableCells.Add(cellObject);
                movablePlaces.Add(i);
            }
        }

        List<int> order;
        int seed = level;
        do
        {
            order = new List<int>(movablePlaces);
            // Seeds level, level + 1 and so on are tried, up to level + 99; if every one leaves
            // the road whole, the last order is used as it is.
            order.Shuffle(seed++);
        }
        while (IsRoadWhole(movableCells, order) && seed < level + 100);

        for (int i = 0; i < movableCells.Count; i++)
        {
            MoveToPlace(movableCells[i], order[i], places);
        }
        // Child order is set to match place order again.
        for (int i = 0; i < places.Length; i++)
        {
            gridMatrix[i / columnCount, i % columnCount].transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// For each place it records the type of the tile that would land there. The road counts as
    /// whole when every inner road place gets the type its original tile had, even if a different
    /// tile brings it. All inner road tiles are movable, so every lookup finds its key.
    /// </summary>
    private bool IsRoadWhole(List<CellObject> movableCells, List<int> order)
    {
        Dictionary<int, string> typeOfPlace = new Dictionary<int, string>();
        for (int i = 0; i < movableCells.Count; i++)
        {
            typeOfPlace[order[i]] = movableCells[i].type;
        }
        for (int i = 1; i < finalCells.Length - 1; i++)
        {
            if (typeOfPlace[finalCells[i]] != touchedCells[i].GetComponent<CellObject>().type)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A place p sits at row p / columnCount and column p % columnCount. With 4 columns, place 9 is
    /// row 2, column 1; 2 + 1 is odd, so its ground takes the second green.
    /// </summary>
    private void MoveToPlace(CellObject cellObject, int place, Vector3[] places)
    {
        cellObject.row = place / columnCount;
        cellObject.column = place % columnCount;
        cellObject.siblingIndex = place;
        cellObject.targetPosition = places[place];
        cellObject.transform.position = places[place];
        gridMatrix[cellObject.row, cellObject.column] = cellObject.gameObject;
        cellObject.transform.Find("Ground").GetComponent<SpriteRenderer>().color = (cellObject.row + cellObject.column) % 2 == 0 ? firstGroundColor : secondGroundColor;
    }

    private IEnumerator WaitForMap(Transform mapObject)
    {
        yield return new WaitUntil(() => mapObject.position.y <= 0);
        MapInPlace();
    }

    /// <summary>
    /// Places the exit 0.3 above the finish tile, marks the grid active, turns the power-ups on,
    /// fits the view to the column count, puts the player at the start and checks the tutorial.
    /// </summary>
    private void MapInPlace()
    {
        DOTween.Kill(exitObject);
        exitObject.position = touchedCells[touchedCells.Count - 1].transform.position + Vector3.up * 0.3f;
        exitObject.localScale = Vector3.one;
        allObjects.GetComponent<GridObject>().isActive = true;

        GameController.instance.SetPowerUpButtonsState(true);
        GetComponent<ResolationController>().CheckGridResolation(columnCount);
        GetComponent<MovementController>().MoveStartPosition();
        GetComponent<InputController>().CheckTutorial();
    }
}

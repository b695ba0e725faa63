using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>What the player does, done through the camera, the mouse and the buttons as Unity's host would feed them.</summary>
public static class Host
{
    /// <summary>Loads the splash and runs frames until the game (scene 1, after 2 s) has its first level on the board.</summary>
    public static void Start(string prefsFile)
    {
        Engine.Reset();
        PlayerPrefs.path = prefsFile;
        Scenes.Register();
        SceneManager.LoadScene(0);
        Wait(1);
        Console.WriteLine($"splash: logo alpha {GameObject.Find("Logo").GetComponent<Image>().color.a:0.00}");
        Wait(2);
    }

    public static void Wait(float seconds) => Engine.RunSeconds(seconds);

    static PatternController Pattern => Camera.main.GetComponent<PatternController>();
    static PatternScript Board => Camera.main.GetComponent<PatternScript>();

    /// <summary>The screen point of the place at row, column, or null off the board.</summary>
    static Vector3? PlaceOnScreen(int row, int column)
    {
        var board = Board;
        if (board.gridMatrix == null || row < 0 || column < 0 || row >= board.rowCount || column >= board.columnCount) return null;
        return Camera.main.WorldToScreenPoint(board.gridMatrix[row, column].GetComponent<CellObject>().targetPosition);
    }

    static void Mouse(Vector3 screen, bool held)
    {
        Input.SetMouse(screen, held);
        Engine.Frame();
    }

    public static bool Tap(int row, int column)
    {
        if (!(PlaceOnScreen(row, column) is Vector3 point)) return false;
        Mouse(point, true);
        Mouse(point, false);
        Wait(0.5f);
        return true;
    }

    /// <summary>Drags the tile at one place over several frames and drops it; the target may be off the board.</summary>
    public static bool Drag(int row, int column, int toRow, int toColumn)
    {
        if (!(PlaceOnScreen(row, column) is Vector3 from)) return false;
        var board = Board;
        var cell = board.gridMatrix[row, column].GetComponent<CellObject>().targetPosition;
        var to = Camera.main.WorldToScreenPoint(cell + new Vector3(toColumn - column, row - toRow, 0));
        Mouse(from, true);
        for (int i = 1; i <= 10; i++) Mouse(from + (to - from) * (i / 10f), true);
        Mouse(to, false);
        Wait(0.5f);
        return true;
    }

    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Engine.Frame();
        Wait(0.5f);
    }

    /// <summary>Clicks an active button by name; false when there is none or it is not interactable.</summary>
    public static bool Click(string name)
    {
        var button = GameObject.Find(name)?.GetComponent<Button>();
        if (button == null || !button.interactable) return false;
        button.onClick.Invoke();
        Wait(0.5f);
        return true;
    }

    /// <summary>Level, gems and the board: each tile as its road type or "..", S and F for start and finish, # when it can't move.</summary>
    public static string Show()
    {
        var text = new StringBuilder($"level {Pattern.lastSubmittedLevel}, gems {GameController.instance.targetGemCount}\n");
        var board = Board;
        for (int row = 0; board.gridMatrix != null && row < board.rowCount; row++)
        {
            for (int column = 0; column < board.columnCount; column++)
            {
                var tile = board.gridMatrix[row, column];
                var cell = tile.GetComponent<CellObject>();
                var mark = tile == board.touchedCells[0] ? "S" : tile == board.touchedCells[board.touchedCells.Count - 1] ? "F" : " ";
                text.Append(mark + (cell.type == "" ? ".." : cell.type) + (cell.isStaticPart ? "#" : " ") + " ");
            }
            text.AppendLine();
        }
        return text.ToString();
    }
}

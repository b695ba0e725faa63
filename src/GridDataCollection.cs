/*
 * On Awake, reads the Levels text resource into a list of GridData, one entry per non-empty line,
 * and exposes the list through a static instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridDataCollection : MonoBehaviour
{
    public static GridDataCollection instance;
    public List<GridData> gridDataList = new List<GridData>();

    void Awake()
    {
        instance = this;
        gridDataList.Clear();
        //one level a line: rowCount columnCount type
        foreach (string line in Resources.Load<TextAsset>("Levels").text.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            // Trim removes a trailing carriage return; the fields must be separated by single
            // spaces, since an empty field makes int.Parse throw.
            string[] values = line.Trim().Split(' ');
            gridDataList.Add(new GridData { rowCount = int.Parse(values[0]), columnCount = int.Parse(values[1]), type = int.Parse(values[2]) });
        }
    }
}

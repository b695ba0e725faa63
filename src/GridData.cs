/*
 * One level's board size and theme, read from one line of Levels.
 */
using System;

[Serializable]
public class GridData
{
    public int rowCount;
    public int columnCount;
    public int type;
}

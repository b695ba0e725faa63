/*
 * Resets a grid's cells for reuse: each child's siblingIndex is set to its current order, rotation
 * is cleared, the collider is turned on and the sorting order goes back to 1.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class GridObject : MonoBehaviour
{
    public bool isActive;

    public void RefreshInnerCells()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform cell = transform.GetChild(i);
            cell.GetComponent<CellObject>().siblingIndex = i;
            cell.eulerAngles = Vector3.zero;
            cell.GetComponent<BoxCollider2D>().enabled = true;
            cell.GetComponent<SortingGroup>().sortingOrder = 1;
        }
    }
}

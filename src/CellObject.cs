using UnityEngine;

public class CellObject : MonoBehaviour
{
    public int row, column, siblingIndex;
    //the sides the road joins: 1 top, 2 right, 3 bottom, 4 left, lower digit first
    public string type = "";
    public bool isStaticPart, isCopyObject;
    public Vector3 targetPosition;

    //the side the road leaves by when it enters by the given side
    public string CheckRoadPart(string side)
    {
        if (type.Length != 2 || !type.Contains(side))
        {
            return string.Empty;
        }
        return type.Replace(side, "");
    }

    public void RefreshTargetPosition()
    {
        targetPosition = transform.position;
    }

    public void Reset()
    {
        type = "";
        isStaticPart = false;
        isCopyObject = false;
    }
}

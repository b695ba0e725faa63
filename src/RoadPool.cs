/*
 * Pools road pieces: the list is seeded from this object's children in Start, GetRoadPart hands
 * out the first entry and removes it from the list, and AddRoadPartToPool reparents a piece here
 * at local origin and lists it again.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class RoadPool : MonoBehaviour
{
    public static RoadPool instance;

    [SerializeField] private GameObject roadPrefab;
    [SerializeField] private List<Transform> roadParts = new List<Transform>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        FillRoadList();
    }

    void FillRoadList()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            roadParts.Add(transform.GetChild(i));
        }
    }

    public GameObject GetRoadPart()
    {
        Debug.Log("GetRoadPart");

        GameObject go = GetRoadPartFromPool();
        roadParts.Remove(go.transform);

        return go;
    }

    public void AddRoadPartToPool(GameObject roadPartObject)
    {
        roadPartObject.transform.SetParent(transform);
        roadPartObject.transform.localPosition = Vector3.zero;

        roadParts.Add(roadPartObject.transform);
    }

    GameObject GetRoadPartFromPool()
    {
        // Keeps at least one piece listed: with one left, a new clone named Road and scaled like
        // that piece is added before entry 0 is returned.
        if (roadParts.Count == 1)
        {
            GameObject tempPart = Instantiate(roadPrefab);

            tempPart.transform.SetParent(transform);
            tempPart.transform.localPosition = Vector3.zero;
            tempPart.transform.localScale = roadParts[0].localScale;
            tempPart.name = "Road";

            roadParts.Add(tempPart.transform);
        }

        return roadParts[0].gameObject;
    }
}

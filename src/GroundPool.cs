/*
 * Pools ground pieces: this object's children seed the list in Start, GetGroundPart takes the
 * first pooled piece out of the list, and AddGroundPartToPool puts a piece back under this object
 * at local origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroundPool : MonoBehaviour
{
    public static GroundPool instance;

    [SerializeField] private GameObject groundPrefab;
    [SerializeField] private List<Transform> groundParts = new List<Transform>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        FillGroundList();
    }

    void FillGroundList()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            groundParts.Add(transform.GetChild(i));
        }
    }

    public GameObject GetGroundPart()
    {
        GameObject go = GetGroundPartFromPool();
        groundParts.Remove(go.transform);
        
        return go;
    }

    public void AddGroundPartToPool(GameObject groundPartObject)
    {
        groundPartObject.transform.SetParent(transform);
        groundPartObject.transform.localPosition = Vector3.zero;

        groundParts.Add(groundPartObject.transform);
    }

    /// <summary>
    /// Needs at least one pooled piece. With only one left it first adds a new prefab clone,
    /// copying that piece's scale, so the list still holds one after GetGroundPart removes entry 0.
    /// </summary>
    GameObject GetGroundPartFromPool()
    {
        if (groundParts.Count == 1)
        {
            GameObject tempPart = Instantiate(groundPrefab);
            tempPart.transform.SetParent(transform);
            tempPart.transform.localPosition = Vector3.zero;
            tempPart.transform.localScale = groundParts[0].localScale;

            groundParts.Add(tempPart.transform);
        }

        return groundParts[0].gameObject;
    }
}

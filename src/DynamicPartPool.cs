/*
 * Keeps three pools of reusable parts, one per type, so parts can be handed out and taken back
 * instead of being created each time. In Start the first three children of this object become the
 * type containers, and each child under a container is added to that type's list. GetDynamicPart
 * picks a list by type index and takes its first entry out, topping the list up with a random
 * clone when only one entry is left. AddDynamicPartToPool sorts a returned object by its tag back
 * into a list and under that list's container.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicPartPool : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    public static DynamicPartPool instance;

    /// <summary>
    /// Containers for the three types, taken in Start from children 0, 1 and 2 in that order.
    /// </summary>
    private Transform dynamicPartsType1, dynamicPartsType2, dynamicPartsType3;
    /// <summary>
    /// Prefabs from which one is picked at random when a type's list is down to one entry.
    /// </summary>
    [SerializeField] private GameObject[] randomDynamicPartsType1, randomDynamicPartsType2, randomDynamicPartsType3;

    [SerializeField] private List<Transform> type1Parts = new List<Transform>();
    [SerializeField] private List<Transform> type2Parts = new List<Transform>();
    [SerializeField] private List<Transform> type3Parts = new List<Transform>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        dynamicPartsType1 = transform.GetChild(0);
        dynamicPartsType2 = transform.GetChild(1);
        dynamicPartsType3 = transform.GetChild(2);

        FillPartLists();
    }

    void FillPartLists()
    {
        for (int i = 0; i < dynamicPartsType1.childCount; i++)
        {
            type1Parts.Add(dynamicPartsType1.GetChild(i));
        }

        for (int i = 0; i < dynamicPartsType2.childCount; i++)
        {
            type2Parts.Add(dynamicPartsType2.GetChild(i));
        }

        for (int i = 0; i < dynamicPartsType3.childCount; i++)
        {
            type3Parts.Add(dynamicPartsType3.GetChild(i));
        }
    }

    /// <summary>
    /// Type 0, 1 and 2 map to the three lists; any other value leaves go null and returns null. The
    /// returned part stays parented under its container, because only its list entry is removed.
    /// </summary>
    public GameObject GetDynamicPart(int type)
    {
        GameObject go = null;

        switch (type)
        {
            case 0:
                go = GetType1DynamicPart();
                type1Parts.Remove(go.transform);
                break;
            case 1:
                go = GetType2DynamicPart();
                type2Parts.Remove(go.transform);
                break;
            case 2:
                go = GetType3DynamicPart();
                type3Parts.Remove(go.transform);
                break;
        }

        return go;
    }

    /// <summary>
    /// Objects tagged anything other than Type1, Type2 or Type3 join no list and keep their parent;
    /// only their local position is reset.
    /// </summary>
    public void AddDynamicPartToPool(GameObject dynamicPartObject)
    {
        switch (dynamicPartObject.tag)
        {
            case "Type1":
                type1Parts.Add(dynamicPartObject.transform);
                dynamicPartObject.transform.SetParent(dynamicPartsType1);
                break;
            case "Type2":
                type2Parts.Add(dynamicPartObject.transform);
                dynamicPartObject.transform.SetParent(dynamicPartsType2);
                break;
            case "Type3":
                type3Parts.Add(dynamicPartObject.transform);
                dynamicPartObject.transform.SetParent(dynamicPartsType3);
                break;
        }

        dynamicPartObject.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Needs at least one entry in the list. With one left it clones a random prefab first, so
    /// after the caller removes entry 0 the list still holds one: count 1, the clone makes 2, the
    /// removal leaves 1.
    /// </summary>
    GameObject GetType1DynamicPart()
    {
        if (type1Parts.Count == 1)
        {
            GameObject tempPart = Instantiate(randomDynamicPartsType1[Random.Range(0, randomDynamicPartsType1.Length)]);
            tempPart.transform.SetParent(dynamicPartsType1.transform);
            tempPart.transform.localPosition = Vector3.zero;
            // The clone takes the scale of the remaining pooled part, not the prefab's own scale.
            tempPart.transform.localScale = type1Parts[0].localScale;

            type1Parts.Add(tempPart.transform);
        }

        return type1Parts[0].gameObject;
    }

    GameObject GetType2DynamicPart()
    {
        if (type2Parts.Count == 1)
        {
            GameObject tempPart = Instantiate(randomDynamicPartsType2[Random.Range(0, randomDynamicPartsType2.Length)]);
            tempPart.transform.SetParent(dynamicPartsType2.transform);
            tempPart.transform.localPosition = Vector3.zero;
            tempPart.transform.localScale = type2Parts[0].localScale;

            type2Parts.Add(tempPart.transform);
        }

        return type2Parts[0].gameObject;
    }

    GameObject GetType3DynamicPart()
    {
        if (type3Parts.Count == 1)
        {
            GameObject tempPart = Instantiate(randomDynamicPartsType3[Random.Range(0, randomDynamicPartsType3.Length)]);
            tempPart.transform.SetParent(dynamicPartsType3.transform);
            tempPart.transform.localPosition = Vector3.zero;
            tempPart.transform.localScale = type3Parts[0].localScale;

            type3Parts.Add(tempPart.transform);
        }

        return type3Parts[0].gameObject;
    }
}

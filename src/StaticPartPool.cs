/*
 * Pools three types of static parts and switches each part's inner children on when it is handed
 * out and off on request. Start takes children 0, 1 and 2 as the type containers and lists their
 * children. GetStaticPart removes the first entry of the chosen type and wakes that part's
 * children, RefreshInnerObjects puts them to sleep, and AddStaticPartToPool returns a part by its
 * tag to its list and container.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class StaticPartPool : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    public static StaticPartPool instance;

    private Transform staticPartsType1, staticPartsType2, staticPartsType3;
    /// <summary>
    /// Prefab choices for cloning when a type's list has one entry left.
    /// </summary>
    [SerializeField] private GameObject[] randomStaticPartsType1, randomStaticPartsType2, randomStaticPartsType3;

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
        staticPartsType1 = transform.GetChild(0);
        staticPartsType2 = transform.GetChild(1);
        staticPartsType3 = transform.GetChild(2);

        FillPartLists();
    }

    void FillPartLists()
    {
        for (int i = 0; i < staticPartsType1.childCount; i++)
        {
            type1Parts.Add(staticPartsType1.GetChild(i));
        }

        for (int i = 0; i < staticPartsType2.childCount; i++)
        {
            type2Parts.Add(staticPartsType2.GetChild(i));
        }

        for (int i = 0; i < staticPartsType3.childCount; i++)
        {
            type3Parts.Add(staticPartsType3.GetChild(i));
        }
    }

    /// <summary>
    /// type must be 0, 1 or 2, since go is used after the switch.
    /// </summary>
    public GameObject GetStaticPart(int type)
    {
        GameObject go = null;

        switch (type)
        {
            case 0:
                go = GetType1StaticPart();
                type1Parts.Remove(go.transform);
                break;
            case 1:
                go = GetType2StaticPart();
                type2Parts.Remove(go.transform);
                break;
            case 2:
                go = GetType3StaticPart();
                type3Parts.Remove(go.transform);
                break;
        }

        // Only direct children are handled. A StaticWheel is checked before a StaticLight, so a
        // child with both only gets its wheel set; a child with neither must have an Animator and
        // a SpriteRenderer, which are enabled and faded to full alpha over 0.2 seconds.
        for (int i = 0; i < go.transform.childCount; i++)
        {
            if (go.transform.GetChild(i).GetComponent<StaticWheel>())
            {
                go.transform.GetChild(i).GetComponent<StaticWheel>().SetState(true);
            }
            else if (go.transform.GetChild(i).GetComponent<StaticLight>())
            {
                go.transform.GetChild(i).GetComponent<StaticLight>().SetState(true);
            }
            else
            {
                go.transform.GetChild(i).GetComponent<Animator>().enabled = true;
                go.transform.GetChild(i).GetComponent<SpriteRenderer>().DOFade(1, 0.2f);

            }
        }

        return go;
    }

    /// <summary>
    /// Mirror of the wake-up loop in GetStaticPart: the same child checks, but states are set to
    /// false, animators are turned off and sprites fade to alpha 0.
    /// </summary>
    public void RefreshInnerObjects(GameObject staticPartObject)
    {
        for (int i = 0; i < staticPartObject.transform.childCount; i++)
        {
            if (staticPartObject.transform.GetChild(i).GetComponent<StaticWheel>())
            {
                staticPartObject.transform.GetChild(i).GetComponent<StaticWheel>().SetState(false);
            }
            else if (staticPartObject.transform.GetChild(i).GetComponent<StaticLight>())
            {
                staticPartObject.transform.GetChild(i).GetComponent<StaticLight>().SetState(false);
            }
            else
            {
                staticPartObject.transform.GetChild(i).GetComponent<Animator>().enabled = false;
                staticPartObject.transform.GetChild(i).GetComponent<SpriteRenderer>().DOFade(0.0f, 0.2f);
            }

        }
    }

    /// <summary>
    /// Parts with another tag join no list and keep their parent; only the local position is
    /// zeroed. Inner children are not put to sleep here; RefreshInnerObjects does that.
    /// </summary>
    public void AddStaticPartToPool(GameObject staticPartObject)
    {
        switch (staticPartObject.tag)
        {
            case "Type1":
                type1Parts.Add(staticPartObject.transform);
                staticPartObject.transform.SetParent(staticPartsType1);
                break;
            case "Type2":
                type2Parts.Add(staticPartObject.transform);
                staticPartObject.transform.SetParent(staticPartsType2);
                break;
            case "Type3":
                type3Parts.Add(staticPartObject.transform);
                staticPartObject.transform.SetParent(staticPartsType3);
                break;
        }

        staticPartObject.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Needs at least one listed part. With one left, a random prefab clone scaled like it is
    /// added, so after GetStaticPart removes entry 0 one part remains: 1 becomes 2, then 1.
    /// </summary>
    GameObject GetType1StaticPart()
    {
        if (type1Parts.Count == 1)
        {
            GameObject tempPart = Instantiate(randomStaticPartsType1[Random.Range(0, randomStaticPartsType1.Length)]);
            tempPart.transform.SetParent(staticPartsType1.transform);
            tempPart.transform.localPosition = Vector3.zero;
            tempPart.transform.localScale = type1Parts[0].localScale;

            type1Parts.Add(tempPart.transform);
        }

        return type1Parts[0].gameObject;
    }

    /// <summary>
    /// Same rule as for type 1, using the type 2 list, container and prefabs.
    /// </summary>
    GameObject GetType2StaticPart()
    {
        if (type2Parts.Count == 1)
        {
            GameObject tempPart = Instantiate(randomStaticPartsType2[Random.Range(0, randomStaticPartsType2.Length)]);
            tempPart.transform.SetParent(staticPartsType2.transform);
            tempPart.transform.localPosition = Vector3.zero;
            tempPart.transform.localScale = type2Parts[0].localScale;

            type2Parts.Add(tempPart.transform);
        }

        return type2Parts[0].gameObject;
    }

    GameObject GetType3StaticPart()
    {
        if (type3Parts.Count == 1)
        {
            GameObject tempPart = Instantiate(randomStaticPartsType3[Random.Range(0, randomStaticPartsType3.Length)]);
            tempPart.transform.SetParent(staticPartsType3.transform);
            tempPart.transform.localPosition = Vector3.zero;
            tempPart.transform.localScale = type3Parts[0].localScale;

            type3Parts.Add(tempPart.transform);
        }

        return type3Parts[0].gameObject;
    }
}

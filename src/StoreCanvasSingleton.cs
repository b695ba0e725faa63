/*
 * Keeps one store canvas instance; later copies destroy their object, and the object persists
 * across scene loads.
 */
using UnityEngine;

public class StoreCanvasSingleton : MonoBehaviour
{
    public static StoreCanvasSingleton instance;

    private void Awake() {
        if (!instance) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
}

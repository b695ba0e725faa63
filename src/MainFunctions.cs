using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Reflection;

public static class MainFunctions
{
    /// <summary>
    /// It is used to add the properties of a ready-made feature on an object.
    /// var health = TankRoot.AddComponent<EnemyHealth>(CopyHealth) as EnemyHealth;
    /// </summary>
    public static T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        // Copies only public fields; properties and private serialized fields keep their defaults.
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy as T;
    }

    /// <summary>
    /// Shuffles the list in place, using the given seed.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, int seed = 0)
    {
        // Reseeding the shared generator on each call makes the order depend only on seed. The
        // default 0 gives the same order every time.
        rng = new System.Random(seed);  
        int n = list.Count;
        // Fisher–Yates shuffle; lists of 0 or 1 items are left unchanged.
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
    static System.Random rng = new System.Random();
}

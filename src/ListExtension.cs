/*
 * Extension methods that return a random element of a list or an array, using Unity's random
 * generator, and throw on a null collection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListExtension
{
    public static T GetRandom<T>(this List<T> list) {
        if (list == null) {
            throw new ArgumentNullException("list");
        }

        // The int overload of Random.Range excludes its maximum, so the index runs from 0 to
        // Count-1, and an empty list makes the indexer throw.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static T GetRandom<T>(this T[] array) {
        if (array == null) {
            throw new ArgumentNullException("array");
        }

        return array[UnityEngine.Random.Range(0, array.Length)];
    }
}

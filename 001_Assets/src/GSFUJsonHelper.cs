/*
 * Wraps a bare JSON array in an object with an array field so JsonUtility, which only parses
 * objects, can read it into T[].
 */
using UnityEngine;

public class GSFUJsonHelper
{
    public static T[] JsonArray<T>(string json)
    {
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        return wrapper.array;
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] array = new T[0];
        public Wrapper()
        {
        }
    }
}

/*
 * Keeps a serialized list of Unity object references on a GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectsReferenceCollection : MonoBehaviour
{
    public List<Object> ReferenceCollection = new List<Object>();
}

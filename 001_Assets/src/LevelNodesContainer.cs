/*
 * Holds an inspector-editable list of WorldLevelNode references on a GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelNodesContainer : MonoBehaviour
{
    public List<WorldLevelNode> levelNodes = new List<WorldLevelNode>();
}

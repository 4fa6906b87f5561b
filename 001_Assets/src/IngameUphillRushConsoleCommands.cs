/*
 * Empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using Opencoding.Console;
public class IngameUphillRushConsoleCommands : MonoBehaviour {
}

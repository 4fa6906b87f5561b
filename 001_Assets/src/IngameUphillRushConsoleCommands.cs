using UnityEngine;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
public class IngameUphillRushConsoleCommands : MonoBehaviour {
}

/*
 * Holds a star count cheat value that exists only while a DebugConsole instance is present.
 * Without one, reads return 0 and writes are ignored.
 */
using UnityEngine;
using Opencoding.Console;
using UnityEngine.UI;
public class UphillRushConsoleCommands : MonoBehaviour {
    static int starCountCheatValue = 0;
	
    public static int StarCountCheatValue {
        get {
            if (DebugConsole.Instance == null)
            {
                return 0;
            }
            return starCountCheatValue;
        }
        set {
            if (DebugConsole.Instance == null)
            {
                return;
            }
            starCountCheatValue = value;
        }
    }
    enum ShaderQualitySetting{LOW,HIGH}
}

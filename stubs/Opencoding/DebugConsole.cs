// Stand-in for the Opencoding in-game debug console (Opencoding.Console.DebugConsole): no console is present.
namespace Opencoding.Console
{
    public class DebugConsole
    {
        /// <summary>Always null: the build has no debug console.</summary>
        public static DebugConsole Instance
        {
            get { return null; }
        }
    }
}

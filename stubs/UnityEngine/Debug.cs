// Stand-in for the Unity engine's Debug log: messages go to standard output as they happen.
using System;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary> Pauses the editor; a player ignores it, and so does this one. </summary>
        public static void Break()
        {
        }
    }
}

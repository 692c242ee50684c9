// Stand-in for Unity's UnityEngine.UnityException: the engine's general exception type.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}

// Stand-in for Unity's WWW (progress only, as LoadState reads it) and the UnityEngine.Networking namespace.
namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public bool isDone { get; protected set; }
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }
    }
}

namespace UnityEngine.Networking
{
    // The game imports this namespace but calls nothing in it.
    public class UnityWebRequest { }
}

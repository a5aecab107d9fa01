// Stand-in for the Unity engine (UnityEngine.WWW), written from the game's callers; it asks the in-process WebServer.
namespace UnityEngine
{
    // The answer is there at once, so a coroutine yielding it goes on at its next step.
    public class WWW : CustomYieldInstruction
    {
        public string url { get; private set; }
        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url)
        {
            this.url = url;
            string err;
            text = WebServer.Get(url, out err);
            error = err;
        }
    }
}

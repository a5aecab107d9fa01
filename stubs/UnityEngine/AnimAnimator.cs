// Stand-in for the Unity engine (Animator, RuntimeAnimatorController, Experimental.Director.DirectorPlayer), written from the game's callers:
// an Animator keeps its parameters and the last state played; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine.Experimental.Director
{
    public class DirectorPlayer : Behaviour
    {
        public void SetTime(double time) { }
        public void Stop() { }
    }
}

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Experimental.Director.DirectorPlayer
    {
        [System.NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController;

        // Stand-in only: the name of the last state passed to Play.
        public string currentState { get; private set; }

        public void Play(string stateName) { currentState = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }

        T Get<T>(string name) { return parameters.TryGetValue(name, out var v) && v is T t ? t : default(T); }
    }
}

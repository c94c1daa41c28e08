// Part of the stand-in for the Unity engine: MonoBehaviour, whose messages the frame loop sends by reflection.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.ForEach(c => { if (c.owner == this && c.routine == routine) c.done = true; });
        public void StopAllCoroutines() => Engine.coroutines.ForEach(c => { if (c.owner == this) c.done = true; });
    }
}

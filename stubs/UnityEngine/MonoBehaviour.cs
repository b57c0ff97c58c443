// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (coroutines; messages are found by name, see Msg).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = null;
            var h = Msg.Pick(Msg.Find(GetType(), methodName), false, null);
            if (h == null) Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
            else
            {
                try { routine = h.method.Invoke(this, null) as IEnumerator; }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogError(e.InnerException?.ToString() ?? e.ToString()); }
            }
            return Coroutines.Start(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, null);
    }
}

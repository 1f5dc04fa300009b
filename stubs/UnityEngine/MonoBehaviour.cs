// Stand-in for the Unity engine (UnityEngine): Behaviour and MonoBehaviour (enabled, coroutines, Invoke).
using System.Collections;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                if (this is MonoBehaviour mb)
                    PlayerLoop.Refresh(mb);
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        /// <summary>
        /// Only the IEnumerator form is here; Unity also starts coroutines by method name and has
        /// StopCoroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public void Invoke(string methodName, float time) => PlayerLoop.AddInvoke(this, methodName, time);
        public void CancelInvoke(string methodName) => PlayerLoop.CancelInvoke(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}

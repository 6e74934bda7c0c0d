/*
 * Provides coroutine helpers: a timed loop that reports normalized progress each frame, and
 * starters that keep only one coroutine per key running. StartSingleCoroutine stops and replaces
 * an earlier coroutine stored under the same key in a shared dictionary. The string-keyed overload
 * runs its coroutines on a lazily created host object that survives scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORRINOR
{
    public static class CoroutineUtil
    {
        /// <summary>
        /// t grows before the check, so the first callback gets delta/duration and the last value
        /// stays below 1. With duration 0.5 and 0.2 s frames, the callbacks get 0.4 and 0.8, then
        /// OnFinish runs at t = 0.6. OnFinish sets the exact end state.
        /// </summary>
        public static IEnumerator IWhile(float duration, System.Action<float> OnExecute, System.Action OnFinish, bool unscaleDeltaTime = false)
        {
            float t = 0;
            while ((t += unscaleDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime) < duration)
            {
                OnExecute(t / duration);
                yield return null;
            }

            OnFinish?.Invoke();
        }

        /// <summary>
        /// 开启一个唯一的Coroutine
        /// </summary>
        public static void StartSingleCoroutine(this MonoBehaviour mono, IEnumerator ie)
        {
            // The key is the instance ID plus the iterator's ToString (its type name). The same
            // method on the same behaviour therefore replaces itself, while different methods
            // coexist.
            string key = mono.GetInstanceID().ToString() + ie.ToString();
            if (coroDict.TryGetValue(key, out Coroutine coro))
            {
                if (coro != null)
                    mono.StopCoroutine(coro);
                coroDict.Remove(key);
            }
            coroDict.Add(key, mono.StartCoroutine(ie));
        }

        /// <summary>
        /// 开启一个唯一的Coroutine
        /// </summary>
        public static void StartSingleCoroutine(string name, IEnumerator ie)
        {
            if (mono == null)
            {
                // The host is created on first use and kept across scene loads, so named
                // coroutines are not stopped by scene changes.
                mono = new GameObject().AddComponent<CoroutineMono>();
                GameObject.DontDestroyOnLoad(mono.gameObject);
            }
            if (coroDict.TryGetValue(name, out Coroutine coro))
            {
                if (coro != null)
                    mono.StopCoroutine(coro);
                coroDict.Remove(name);
            }
            coroDict.Add(name, mono.StartCoroutine(ie));
        }
        private static Dictionary<string, Coroutine> coroDict = new Dictionary<string, Coroutine>();
        private static CoroutineMono mono = null;
    }

    public class CoroutineMono : MonoBehaviour
    {

    }
}

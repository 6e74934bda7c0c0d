// Stand-in for DOTween Pro's DOTweenAnimation: no tween runs; it counts its restarts so the screen can show them.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id;
        public int restarts;

        public void DORestart() => restarts++;

        public void DORestartById(string id)
        {
            if (id == this.id)
                restarts++;
        }

        internal override string Show() => " tween=" + restarts;
    }
}

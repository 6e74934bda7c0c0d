/*
 * Forwards Unity pointer events (click, enter, exit, down, up) to UnityEvents that other scripts
 * subscribe to. It also offers scale and CanvasGroup-alpha tweens built on CoroutineUtil.IWhile.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TORRINOR
{
    public class EventButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEvent onClick;
        public UnityEvent onPointerEnter;
        public UnityEvent onPointerExit;
        public UnityEvent onPointDown;
        public UnityEvent onPointUp;

        /// <summary>
        /// Firing exit and up on enable and at start resets listeners to the not-hovered,
        /// not-pressed state.
        /// </summary>
        private void OnEnable()
        {
            onPointerExit?.Invoke();
            onPointUp?.Invoke();
        }

        private void Start()
        {
            onPointerExit?.Invoke();
            onPointUp?.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick?.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter?.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPointerExit?.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            onPointDown?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            onPointUp?.Invoke();
        }

        /// <summary>
        /// Interpolates linearly from the current scale. The value is assigned as a Vector2, so
        /// localScale's z becomes 0.
        /// </summary>
        public IEnumerator IToScale(Vector2 toScale, float duration)
        {
            Vector2 fromScale = transform.localScale;

            yield return CoroutineUtil.IWhile(duration, (t) =>
            {
                transform.localScale = Vector2.Lerp(fromScale, toScale, t);
            }, () =>
            {
                transform.localScale = toScale;
            });
        }

        /// <summary>
        /// Requires a CanvasGroup on the same object. It fades linearly from the current alpha and
        /// sets toAlpha exactly at the end.
        /// </summary>
        public IEnumerator IToCanvasGroupAlpha(float toAlpha, float duration)
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            float fromAlpha = canvasGroup.alpha;

            yield return CoroutineUtil.IWhile(duration, (t) =>
            {
                canvasGroup.alpha = Mathf.Lerp(fromAlpha, toAlpha, t);
            }, () =>
            {
                canvasGroup.alpha = toAlpha;
            });
        }
    }
}

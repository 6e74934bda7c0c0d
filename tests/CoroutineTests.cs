/*
 * Runs the coroutine helpers and the event button against a fresh scene each time. Tweens started
 * on the Next button are advanced with timed wait commands, and their scale or alpha is read back
 * part way through and after the end. Single-coroutine starts must cancel an earlier run, matched
 * by method or by an explicit name. Pointer commands must reach the button's listeners in the
 * order sent.
 */
using System.Collections.Generic;
using TORRINOR;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CoroutineTests : SceneTest
    {
        /// <summary>
        /// Expression-bodied, so each access looks the object up again by name in the current
        /// scene.
        /// </summary>
        static EventButton Button => Find<EventButton>("Next");

        [Fact]
        public void TweensEndExactlyOnTheTargetUnlessStopped()
        {
            Button.StartCoroutine(Button.IToScale(new Vector2(2, 2), 0.1f));
            Run("wait 0.04");
            // At 0.04 of a 0.1 tween, x must lie strictly between the start and the target, so the
            // scale moves over time instead of jumping.
            Assert.InRange(Button.transform.localScale.x, 1.1f, 1.9f);
            Run("wait 0.1");
            // Past the duration the scale must equal (2,2,0) exactly, not approximately, so the
            // last step lands on the target.
            Assert.Equal(new Vector3(2, 2, 0), Button.transform.localScale);

            var group = Button.gameObject.AddComponent<CanvasGroup>();
            var fade = Button.StartCoroutine(Button.IToCanvasGroupAlpha(0, 0.1f));
            Run("wait 0.04");
            // Stopping the fade part way must freeze alpha mid-range even after twice the
            // duration, so nothing snaps it to 0 after a stop.
            Button.StopCoroutine(fade);
            Run("wait 0.2");
            Assert.InRange(group.alpha, 0.1f, 0.9f);
        }

        [Fact]
        public void ASingleCoroutineReplacesTheRunningOneOfTheSameMethodOrName()
        {
            Button.StartSingleCoroutine(Button.IToScale(new Vector2(3, 3), 1));
            Run("wait 0.2");
            // If the first one-second run to 3 kept going, x would end near 3; ending at exactly 1
            // shows the second start replaced it.
            Button.StartSingleCoroutine(Button.IToScale(Vector2.one, 0.1f));
            Run("wait 1");
            Assert.Equal(1, Button.transform.localScale.x);

            CoroutineUtil.StartSingleCoroutine("zoom", Button.IToScale(new Vector2(3, 3), 1));
            Run("wait 0.2");
            // With the explicit key "zoom", the same replacement applies by name, so the later run
            // wins and x ends at 2.
            CoroutineUtil.StartSingleCoroutine("zoom", Button.IToScale(new Vector2(2, 2), 0.1f));
            Run("wait 1");
            Assert.Equal(2, Button.transform.localScale.x);
        }

        [Fact]
        public void TheEventButtonForwardsEachPointerEventAndResetsOnEnable()
        {
            Run("wait 0.1");
            var seen = new List<string>();
            Button.onPointerEnter.AddListener(() => seen.Add("enter"));
            Button.onPointDown.AddListener(() => seen.Add("down"));
            Button.onPointUp.AddListener(() => seen.Add("up"));
            Button.onClick.AddListener(() => seen.Add("click"));
            Button.onPointerExit.AddListener(() => seen.Add("exit"));
            // Each command raises one event, and the recorded list must match the command order
            // exactly.
            Run("enter Next", "down Next", "up Next", "click Next", "exit Next");
            Assert.Equal(new[] { "enter", "down", "up", "click", "exit" }, seen);

            seen.Clear();
            // Disabling and re-enabling the button raises exit and then up with no pointer
            // command, which resets any hover or press state.
            Button.gameObject.SetActive(false);
            Button.gameObject.SetActive(true);
            Assert.Equal(new[] { "exit", "up" }, seen);
        }
    }
}

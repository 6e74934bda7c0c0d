/*
 * Instantiates a dialogue portrait and asks it for two skin-and-animation pairs it lacks. Each
 * call must print the warning once and leave track 0 empty.
 */
using CynoTo.Dialogues;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DialogueTests : SceneTest
    {
        [Fact]
        public void AMissingSkinOrAnimationEndsInTheWarning()
        {
            var portrait = Object.Instantiate(Find<DialogueManager>("GameManager").portraitPrefab, Host.Find("Scene").transform);
            portrait.SetAnimation("sad", "talk", true);
            portrait.SetAnimation("smile", "dance", true);
            // Splitting on the warning and subtracting one counts its occurrences: two calls give
            // two.
            Assert.Equal(2, Printed.Split("找不到皮肤或动画").Length - 1);
            Assert.Null(portrait.skeletonGraphic.AnimationState.GetCurrent(0));
        }
    }
}

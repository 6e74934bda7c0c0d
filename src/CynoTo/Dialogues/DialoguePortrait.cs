/*
 * Drives a dialogue character portrait: Awake caches the Animator, a child Image and a child Spine
 * SkeletonGraphic, then callers show or hide it via Animator states, swap Spine skins and
 * animations, or destroy it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

namespace CynoTo.Dialogues
{
    public class DialoguePortrait : MonoBehaviour
    {
        public Image img;
        public SkeletonGraphic skeletonGraphic;
        private Animator anim;

        void Awake()
        {
            anim = GetComponent<Animator>();
            // Awake replaces any Inspector-assigned img and skeletonGraphic with the first
            // matching child found.
            img = GetComponentInChildren<Image>();
            skeletonGraphic = GetComponentInChildren<SkeletonGraphic>();
        }

        public void SetVisible(bool isIn)
        {
            // Needs Animator states named "In" and "Out", and Awake must have run so anim is set.
            anim.Play(isIn ? "In" : "Out");
        }

        public void SetAnimation(string skinName, string animationName, bool isLoop)
        {
            if (skeletonGraphic == null) return;
            try
            {
                if (!string.IsNullOrEmpty(skinName))
                {
                    skeletonGraphic.Skeleton.SetSkin(skinName);
                }
                else
                {
                    // With no skin name, the second skin in the list is used; fewer than two skins
                    // throws and is caught below.
                    skeletonGraphic.Skeleton.SetSkin(skeletonGraphic.SkeletonData.Skins.Items[1]);
                }
                // Resetting slots and forcing LateUpdate shows the new skin's attachments at once.
                skeletonGraphic.Skeleton.SetSlotsToSetupPose();
                skeletonGraphic.LateUpdate();
                if (!string.IsNullOrEmpty(animationName))
                {
                    if (isLoop)
                    {
                        skeletonGraphic.AnimationState.SetAnimation(0, animationName, true).MixDuration = 0.1f;
                    }
                    else
                    {
                        // One-shot animations go on track 1: fade in from empty over 0.1s, play
                        // once, fade back to empty, uncovering the track 0 loop.
                        skeletonGraphic.AnimationState.SetEmptyAnimation(1, 0.1f);
                        skeletonGraphic.AnimationState.AddAnimation(1, animationName, false, 0.0f);
                        skeletonGraphic.AnimationState.AddEmptyAnimation(1, 0.1f, 0.0f);
                    }
                }
            }
            catch (Exception)
            {
                // Unknown skin or animation names end here as a warning instead of propagating.
                Debug.LogWarning("找不到皮肤或动画");
            }
        }

        public void DestroyMe()
        {
            Destroy(this.gameObject);
        }
    }
}

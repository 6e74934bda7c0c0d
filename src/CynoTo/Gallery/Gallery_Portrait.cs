/*
 * Wraps a Spine SkeletonGraphic for one gallery portrait, switching the skeleton between named
 * skins and playing a random tap clip on an upper animation track.
 */
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CynoTo.Gallery
{
    public class Gallery_Portrait : MonoBehaviour
    {
        [SerializeField]
        private SkeletonGraphic graphic;

        // 皮肤组
        public Skin[] skins;

        // 点击后播放的动作组
        [SpineAnimation]
        public string[] clips;

        // 基础信息需在组件挂载时填好
        private void Reset()
        {
            // Fills skins from the skeleton data but leaves out its first skin entry, so skins[i]
            // is data skin i + 1 and icons still need assigning.
            graphic = GetComponent<SkeletonGraphic>();
            Spine.Skin[] skinList = graphic.SkeletonData.Skins.Items;
            skins = new Skin[skinList.Length - 1];
            for (int i = 0; i < skins.Length; i++)
            {
                skins[i].skinName = skinList[i + 1].Name;
            }
        }

        // 换肤
        public void ChangeSkin(int index)
        {
            if (skins.Length == 0)
                return;
            // 刷新骨骼视图
            graphic.Skeleton.SetSkin(skins[index].skinName);
            // Resetting slots to setup pose reapplies attachments so the new skin shows;
            // LateUpdate redraws now rather than next frame.
            graphic.Skeleton.SetSlotsToSetupPose();
            graphic.LateUpdate();
        }

        // 播放：点击动作
        public void PlayClip()
        {
            if (clips.Length == 0)
                return;
            // Track 1 fades to empty, plays one random clip once, then fades back to empty so
            // lower tracks show through again.
            graphic.AnimationState.SetEmptyAnimation(1, 0.1f);
            graphic.AnimationState.AddAnimation(1, clips[UnityEngine.Random.Range(0, clips.Length)], false, 0); // 播放随机一个点击动作
            graphic.AnimationState.AddEmptyAnimation(1, 0.1f, 0); // 恢复静止状态
        }

        [Serializable]
        // 皮肤信息
        public struct Skin
        {
            // Spine信息
            [SpineSkin]
            public string skinName;

            // 皮肤图
            public Sprite iconSpr;
        }
    }
}

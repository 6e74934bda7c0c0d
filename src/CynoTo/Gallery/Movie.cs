/*
 * Wraps one Spine skeleton animation shown in the gallery's movie player, together with its skins,
 * clips, voice lines and event-named audio. Init applies skin 0, starts the configured environment
 * loops on tracks 1 and up, and attaches the caller's event handler. PlayClip then swaps only
 * track 0, so the loops keep playing underneath. The time and duration properties read track 0 as
 * well.
 */
using Spine.Unity;
using System;
using UnityEngine;
using Spine;
using AnimationState = Spine.AnimationState;

namespace CynoTo.Gallery
{
    // Movie
    public class Movie : MonoBehaviour
    {
        // 缩略图
        public Sprite thumbnail;

        // 骨骼动画组
        public SkeletonGraphic graphic;

        // 换装组
        public Skin[] skins;

        // 动画组
        public Clip[] clips;

        // 音频组
        public Audio[] audios;

        // 常驻的环境动画组
        [SpineAnimation]
        public string[] environmentLoopClips;

        // 当前动画播到的时间
        public float curAnimationTime => graphic.AnimationState.GetCurrent(0).AnimationTime;
        // 当前动画总时间
        public float curAnimationDuration => graphic.AnimationState.GetCurrent(0).Animation.Duration;
        // 动画速度
        public float animationTimeScale { get => graphic.timeScale; set { graphic.timeScale = value; } }

        [Serializable]
        public class Clip // 动画结构
        {
            // 动画名称
            [SpineAnimation]
            public string name;

            // 动画中对应的人物台词语音
            public AudioClip linesSound;

            // 动画是否循环
            public bool isLoop = true;
        }

        [Serializable]
        public class Skin // 皮肤结构
        {
            // 皮肤名称
            [SpineSkin]
            public string name;

            // 皮肤图标
            public Sprite icon;
        }

        [Serializable]
        public class Audio // 音频结构
        {
            // 音频名称
            [SpineEvent]
            public string name;

            // 音频片段
            public AudioClip clip;
        }

        /// <summary>
        /// skins must hold at least one entry, since skins[0] is read unguarded. The handler is
        /// added on each call rather than replacing an earlier one.
        /// </summary>
        public void Init(AnimationState.TrackEntryEventDelegate eventAction)
        {
            // 使用第一个皮肤（initialSkinName 只在骨骼初始化时读取，已初始化的骨骼要直接换上）
            graphic.initialSkinName = skins[0].name;
            ChangeSkin(0);

            // 播放配置的环境动画组
            for (int i = 0; i < environmentLoopClips.Length; i++)
            {
                // Loops take tracks 1 and up, leaving track 0 free for PlayClip.
                graphic.AnimationState.SetAnimation(i + 1, environmentLoopClips[i], true);
            }

            // 绑定音频触发事件
            graphic.AnimationState.Event += eventAction;
        }

        // 播放指定动作，返回是否是意图循环的动作
        public bool PlayClip(int index)
        {
            // Only track 0 is replaced. The environment loops keep running.
            graphic.AnimationState.SetAnimation(0, clips[index].name, clips[index].isLoop);

            // A true result means track 0 keeps repeating this clip until another PlayClip call
            // replaces it.
            return clips[index].isLoop;
        }

        // 获取对应指定动作的音频
        public AudioClip GetLinesSound(int index)
        {
            // The index follows the same order as clips, so it matches the clip played by
            // PlayClip(index).
            return clips[index].linesSound;
        }

        // 更改皮肤
        public void ChangeSkin(int index)
        {
            graphic.Skeleton.SetSkin(skins[index].name);
            // Resets slot attachments to the new skin's setup pose, so attachments from the
            // previous skin do not stay on screen.
            graphic.Skeleton.SetSlotsToSetupPose();
            // Rebuilds the graphic now, so the new skin shows this frame.
            graphic.LateUpdate();
        }
    }
}

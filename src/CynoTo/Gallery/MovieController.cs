/*
 * Init copies a Movie prefab under stage, routes its Spine events to one-shot sounds, fits the
 * skin buttons to its skins, starts clip 0 and shows the player. Update then chains one-shot
 * clips, playing the next once the current clip's time reaches its duration, and stops at a
 * looping or last clip. Close destroys the copy, nulls movie and deactivates the player, which
 * also stops Update from reading movie.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CynoTo.Gallery
{
    /// <summary>
    /// Plays one Movie: an instance of the prefab under the stage, its clips on track 0 with their line
    /// voices, its Spine events' audio, skins and speed. Close destroys the instance.
    /// </summary>
    public class MovieController : MonoBehaviour
    {
        // 视频挂载点
        public Transform stage;
        // 换装按钮图标
        public Image[] skinImgs;
        // 台词和事件音频
        public AudioSource audioSource;

        private Movie movie;
        private int curClipIndex;
        private bool isLoop;

        void Update()
        {
            // 非循环动作播完后，自动播放下一个动作
            if (isLoop || curClipIndex >= movie.clips.Length - 1)
                return;
            if (movie.curAnimationTime >= movie.curAnimationDuration)
                OnPlayClip(curClipIndex + 1);
        }

        public void Init(Movie prefab)
        {
            movie = Instantiate(prefab, stage);
            // Spine事件名即音频名
            movie.Init((trackEntry, e) =>
            {
                // An event with no matching audio plays nothing.
                var audio = Array.Find(movie.audios, a => a.name == e.Data.Name);
                if (audio != null)
                    audioSource.PlayOneShot(audio.clip);
            });

            // 换装图标，超出皮肤数的隐藏
            for (int i = 0; i < skinImgs.Length; i++)
            {
                skinImgs[i].gameObject.SetActive(i < movie.skins.Length);
                if (i < movie.skins.Length)
                    skinImgs[i].sprite = movie.skins[i].icon;
            }

            OnPlayClip(0);
            gameObject.SetActive(true);
        }

        // 播放指定动作和它的台词
        public void OnPlayClip(int index)
        {
            curClipIndex = index;
            isLoop = movie.PlayClip(index);
            audioSource.clip = movie.GetLinesSound(index);
            audioSource.Play();
        }

        public void OnChangeSkin(int index)
        {
            movie.ChangeSkin(index);
        }

        public void OnChangeSpeed(float speed)
        {
            movie.animationTimeScale = speed;
        }

        public void Close()
        {
            if (movie != null)
                Destroy(movie.gameObject);
            movie = null;
            gameObject.SetActive(false);
        }
    }
}

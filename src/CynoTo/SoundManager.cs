/*
 * Plays sounds from Resources/Sound once each through one AudioSource; PlayOneShot lets several
 * overlap.
 */
using UnityEngine;

namespace CynoTo
{
    public class SoundManager : MonoBehaviour
    {
        public AudioSource audioSource;

        // 播放 Resources/Sound/ 下的音效一次
        public void Play(string name, float volume)
        {
            audioSource.PlayOneShot(Resources.Load<AudioClip>("Sound/" + name), volume);
        }
    }
}

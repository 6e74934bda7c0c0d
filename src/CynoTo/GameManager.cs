/*
 * Publishes itself as GameManager.Instance in Awake and holds references to the sound, dialogue
 * and UI managers, which Scene assigns before activation.
 */
using CynoTo.Dialogues;
using UnityEngine;

namespace CynoTo
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance;

        public SoundManager soundManager;
        public DialogueManager dialogueManager;
        public UIManager uiManager;

        // 是否显示CG/视频面板切换
        public bool patchAB;

        void Awake()
        {
            Instance = this;
        }
    }
}

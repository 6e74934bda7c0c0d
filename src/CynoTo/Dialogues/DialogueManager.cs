using System;
using EasyExcelGenerated;
using UnityEngine;
using UnityEngine.UI;

namespace CynoTo.Dialogues
{
    /// <summary>
    /// Runs one dialogue from the table: the portrait comes in, each row shows on a left click, then the
    /// portrait goes out and onEnd is called. A dialogue with no rows calls onEnd at once.
    /// </summary>
    public class DialogueManager : MonoBehaviour
    {
        public GameObject panel;
        public Text speakerTxt;
        public Text contentTxt;
        public DialoguePortrait portraitPrefab;
        public Transform portraitRoot;

        private Dialogue[] rows;
        private int rowIndex;
        private DialoguePortrait portrait;
        private Action onEnd;

        void Update()
        {
            if (portrait == null || !Input.GetMouseButtonDown(0))
                return;

            if (rowIndex < rows.Length - 1)
            {
                ShowRow(rowIndex + 1);
                return;
            }

            // 退场；"Out"动画的事件调用DestroyMe
            portrait.SetVisible(false);
            portrait.DestroyMe();
            portrait = null;
            panel.SetActive(false);
            onEnd?.Invoke();
        }

        public void StartDialogue(string dialogueID, Action onEnd)
        {
            rows = ConfigManager.Instance.GetDialogue(dialogueID);
            if (rows.Length == 0)
            {
                onEnd?.Invoke();
                return;
            }

            this.onEnd = onEnd;
            panel.SetActive(true);
            portrait = Instantiate(portraitPrefab, portraitRoot);
            portrait.SetVisible(true);
            ShowRow(0);
        }

        private void ShowRow(int index)
        {
            rowIndex = index;
            var row = rows[index];
            speakerTxt.text = ConfigManager.Instance.GetLocalizationValueByKey(row.speaker);
            contentTxt.text = ConfigManager.Instance.GetLocalizationValueByKey(row.content);
            portrait.SetAnimation(row.skin, row.animation, row.isLoop);
        }
    }
}

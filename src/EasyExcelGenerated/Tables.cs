/*
 * Row types for the Config tables, filled from JSON by ConfigManager: girls with their CG and
 * movie IDs, CGs with image paths, localization pairs and dialogue lines.
 */
using System;

namespace EasyExcelGenerated
{
    // 妹子表
    [Serializable]
    public class Girl
    {
        public int id;
        // 名字（本地化Key）
        public string name;
        // 名字背景颜色，如 #FF6699
        public string color;
        public string[] cgIDs;
        public string[] movieIDs;
    }

    // CG表
    [Serializable]
    public class CG
    {
        public string id;
        // 图片路径
        public string[] images;
        // 缩略图路径
        public string thumbnail;
    }

    // 本地化表
    [Serializable]
    public class Localization
    {
        public string key;
        public string value;
    }

    // 对话表，同一dialogueID的行按顺序播放
    [Serializable]
    public class Dialogue
    {
        /// <summary>
        /// ConfigManager.GetDialogue gathers every row with this ID, in table order.
        /// </summary>
        public string dialogueID;
        // 说话人和内容（本地化Key）
        public string speaker;
        public string content;
        // 立绘皮肤和动作
        public string skin;
        public string animation;
        public bool isLoop;
    }
}

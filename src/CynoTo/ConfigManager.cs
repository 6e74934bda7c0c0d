/*
 * Reads all four tables from the Config text asset once in Awake and answers lookups over them by
 * linear search. A lookup returns null when nothing matches, and an unknown dialogue gives an
 * empty array. Table lookups need Awake to have run first, since tables is null until then.
 */
using System;
using CynoTo.Gallery;
using EasyExcelGenerated;
using UnityEngine;

namespace CynoTo
{
    /// <summary>
    /// Holds the tables read from Resources/Config and the movie prefabs set in the scene.
    /// </summary>
    public class ConfigManager : MonoBehaviour
    {
        public static ConfigManager Instance;

        // 视频预制体，按名字查找
        public Movie[] movies;

        private Tables tables;

        [Serializable]
        private class Tables
        {
            public Girl[] girls;
            public CG[] cgs;
            public Localization[] localizations;
            public Dialogue[] dialogues;
        }

        void Awake()
        {
            Instance = this;
            // Tables' field names must match the JSON keys; a missing Config asset makes
            // Resources.Load return null and .text throw.
            tables = JsonUtility.FromJson<Tables>(Resources.Load<TextAsset>("Config").text);
        }

        public Girl GetGirlByID(int id)
        {
            // With repeated IDs the first row wins.
            return Array.Find(tables.girls, g => g.id == id);
        }

        public CG GetCG(string id)
        {
            return Array.Find(tables.cgs, c => c.id == id);
        }

        public Movie GetMovie(string name)
        {
            return Array.Find(movies, m => m.name == name);
        }

        public Sprite GetSprite(string path)
        {
            return Resources.Load<Sprite>(path);
        }

        public string GetLocalizationValueByKey(string key)
        {
            // A missing key gives null, not the key itself.
            return Array.Find(tables.localizations, l => l.key == key)?.value;
        }

        // 该对话的所有行，按表中顺序
        public Dialogue[] GetDialogue(string dialogueID)
        {
            return Array.FindAll(tables.dialogues, d => d.dialogueID == dialogueID);
        }
    }
}

using UnityEngine;

namespace CynoTo
{
    /// <summary>
    /// The save, kept in PlayerPrefs. Unlocks are read from it; nothing here writes them.
    /// </summary>
    public static class SaveManager
    {
        // key: cg_<id>, movie_<id>
        public static bool IsUnlocked(string key)
        {
            return PlayerPrefs.GetInt(key, 0) == 1;
        }

        // 0号皮肤是默认皮肤，总是解锁
        public static bool IsGirlSkinUnlocked(int girlID, int index)
        {
            return index == 0 || IsUnlocked("skin_" + girlID + "_" + index);
        }

        // 当前穿戴的皮肤
        public static int GetGirlSkinByID(int girlID)
        {
            return PlayerPrefs.GetInt("curSkin_" + girlID, 0);
        }

        public static void SetGirlCurSkin(int girlID, int index)
        {
            PlayerPrefs.SetInt("curSkin_" + girlID, index);
        }
    }
}

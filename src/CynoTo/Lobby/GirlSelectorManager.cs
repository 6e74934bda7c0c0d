/*
 * Dresses each lobby portrait in the skin saved for it.
 */
using CynoTo.Gallery;
using UnityEngine;

namespace CynoTo.Lobby
{
    public class GirlSelectorManager : MonoBehaviour
    {
        // 大厅立绘，按妹子ID排序
        public Gallery_Portrait[] portraits;

        // 立绘换上保存的皮肤
        public void UpdateSkins()
        {
            for (int i = 0; i < portraits.Length; i++)
            {
                // Index i is girl i + 1, so portraits must run from girl 1 with no gaps.
                portraits[i].ChangeSkin(SaveManager.GetGirlSkinByID(i + 1));
            }
        }
    }
}

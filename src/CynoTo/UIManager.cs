/*
 * Shows or hides the red dot on the lobby's gallery button.
 */
using UnityEngine;

namespace CynoTo
{
    public class UIManager : MonoBehaviour
    {
        // 大厅画廊按钮的红点
        public GameObject galleryButtonDot;

        public void SetGalleryButtonDotVisible(bool visible)
        {
            galleryButtonDot.SetActive(visible);
        }
    }
}

/*
 * Shows a rotating news banner: it downloads one or more JSON news configs, fetches each item's
 * caption image, and slides between captions on a timer or when the arrow buttons are clicked.
 * LoadConfig resets state and starts ILoadConfig, which fills the news list and calls Roll as soon
 * as the first caption arrives. Roll picks the next index and starts IRoll, whose handle rollCoro
 * acts as a lock. While that lock is set, further rolls, URL opening and the title slide-in all
 * wait or are skipped. Hovering the main button pauses auto-rolling and plays the caption-scale
 * and title animations.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

namespace TORRINOR
{
    #region Config

    /// <summary>
    /// Matches the JSON read by JsonUtility, so field names must equal the JSON keys.
    /// </summary>
    [System.Serializable]
    public class NewsConfig
    {
        public int version;
        public string platform;
        public NewsInfo[] news;

        [System.Serializable]
        public class NewsInfo
        {
            public string title;
            public string content;
            public string caption;
            public string url;

            /// <summary>
            /// Set at runtime by LoadCaptionTexture. Null means no usable image, and Roll then
            /// shows failCaptionTexture instead.
            /// </summary>
            public Texture2D captionTexture;

            /// <summary>
            /// Decodes downloaded bytes into a new texture. A decode exception is logged and leaves
            /// the texture as created, not null.
            /// </summary>
            public void LoadCaptionTexture(byte[] datas)
            {
                try
                {
                    captionTexture = new Texture2D(0, 0);
                    captionTexture.LoadImage(datas);

                    // An 8×8 result is treated as a failed decode and discarded, so the item falls
                    // back to failCaptionTexture.
                    if (captionTexture.width == 8 && captionTexture.height == 8)
                    {
                        captionTexture = null;
                    }
                }
                catch
                {
                    Debug.LogError("Caption加载失败 " + title);
                }
            }
        }
    }

    #endregion

    public class AdBanner : MonoBehaviour
    {
        /// <summary>
        /// Each entry is a config URL. The part before its last '/' is the base for that config's
        /// caption paths.
        /// </summary>
        public string[] urls = new string[] { "https://news.example/partner/news/pc" };
        public Texture loadingCaptionTexture;
        public Texture failCaptionTexture;
        public List<NewsConfig.NewsInfo> news;

        public RawImage mainImage;
        public RawImage transitImage;
        public Transform titleShowPoint;
        public Transform titleHidePoint;
        public EventButton mainButton;
        public EventButton previousButton;
        public EventButton nextButton;
        public Transform titleTsf;
        public AnimationCurve commonCurve;
        [SerializeField]
        private int currentIndex;

        /// <summary>
        /// Set by the main button's hover events. While true, Update does not advance the auto-roll
        /// timer.
        /// </summary>
        private bool isHover;
        public float autoRollInterval = 3;
        private float autoRollCounter;
        public float rollDuration = 0.3f;
        [SerializeField]
        private bool isLoading;
        /// <summary>
        /// Non-null only while an IRoll slide runs. Roll, OpenURL, Update and ITitleEnter all check
        /// it so that two slides never overlap.
        /// </summary>
        private Coroutine rollCoro;

        private void Awake()
        {
            // Arrow buttons roll only with two or more items. Each button's hover fade is keyed on
            // that button, so an exit replaces a running enter and vice versa.
            previousButton.onClick.AddListener(() =>
            {
                if (news.Count > 1)
                    Roll(-1);
            });
            previousButton.onPointerEnter.AddListener(() =>
            {
                CoroutineUtil.StartSingleCoroutine(previousButton, IRollButtonEnter(previousButton, true));
            });
            previousButton.onPointerExit.AddListener(() =>
            {
                CoroutineUtil.StartSingleCoroutine(previousButton, IRollButtonEnter(previousButton, false));
            });
            nextButton.onClick.AddListener(() =>
            {
                if (news.Count > 1)
                    Roll(1);
            });
            nextButton.onPointerEnter.AddListener(() =>
            {
                CoroutineUtil.StartSingleCoroutine(nextButton, IRollButtonEnter(nextButton, true));
            });
            nextButton.onPointerExit.AddListener(() =>
            {
                CoroutineUtil.StartSingleCoroutine(nextButton, IRollButtonEnter(nextButton, false));
            });
            mainButton.onClick.AddListener(OpenURL);
            // The scale and title coroutines use different iterator methods, so both run side by
            // side on mainButton. A later enter or exit of the same kind replaces the earlier one.
            mainButton.onPointerEnter.AddListener(() =>
            {
                isHover = true;
                CoroutineUtil.StartSingleCoroutine(mainButton, ICaptionScale(true));
                CoroutineUtil.StartSingleCoroutine(mainButton, ITitleEnter(true));
            });
            mainButton.onPointerExit.AddListener(() =>
            {
                isHover = false;
                CoroutineUtil.StartSingleCoroutine(mainButton, ICaptionScale(false));
                CoroutineUtil.StartSingleCoroutine(mainButton, ITitleEnter(false));
            });
        }

        private void Start()
        {
            LoadConfig();
        }

        private void Update()
        {
            // The timer counts only while idle with several items. Roll also zeroes it, so a
            // manual click restarts the full interval.
            if (news.Count > 1 && !isHover && rollCoro == null)
            {
                autoRollCounter += Time.deltaTime;

                if (autoRollCounter >= autoRollInterval)
                {
                    autoRollCounter = 0;
                    Roll(1);
                }
            }
        }

        #region Animation

        /// <summary>
        /// Fades the arrow image to opaque on enter (0.3 s) or transparent on exit (0.5 s). Fading
        /// in is skipped when there is nothing to roll to.
        /// </summary>
        private IEnumerator IRollButtonEnter(EventButton button, bool enter)
        {
            if (enter && news.Count <= 1)
                yield break;

            Image img = button.GetComponent<Image>();
            Color startColor = img.color;
            Color toColor = new Color(1, 1, 1, enter ? 1 : 0);

            yield return CoroutineUtil.IWhile(enter ? 0.3f : 0.5f, (t) =>
            {
                img.color = Color.Lerp(startColor, toColor, commonCurve.Evaluate(t));
            }, () =>
            {
                img.color = toColor;
            });
        }

        /// <summary>
        /// Grows the main button to 105% on hover over 0.7 s and returns it to normal size over 0.4
        /// s, starting from whatever scale it has now.
        /// </summary>
        private IEnumerator ICaptionScale(bool enter)
        {
            Vector3 startScale = mainButton.transform.localScale;
            Vector3 toScale = enter ? new Vector3(1.05f, 1.05f, 1) : Vector3.one;

            yield return CoroutineUtil.IWhile(enter ? 0.7f : 0.4f, (t) =>
            {
                mainButton.transform.localScale = Vector3.Lerp(startScale, toScale, commonCurve.Evaluate(t));
            }, () =>
            {
                mainButton.transform.localScale = toScale;
            });
        }

        /// <summary>
        /// 标题动画
        /// </summary>
        private IEnumerator ITitleEnter(bool enter)
        {
            // Showing waits for any running slide to finish, because IRoll sets the title text
            // only at its end, and then waits a further 0.2 s. Hiding starts at once.
            if (enter)
            {
                if (news.Count == 0 || currentIndex > news.Count - 1)
                {
                    yield break;
                }

                if (rollCoro != null)
                {
                    yield return new WaitUntil(() => rollCoro == null);
                }

                yield return new WaitForSeconds(0.2f);
            }

            Vector2 startPos = titleTsf.position;
            Vector2 toPos = enter ? titleShowPoint.position : titleHidePoint.position;

            yield return CoroutineUtil.IWhile(enter ? 0.4f : 0.2f, (t) =>
            {
                titleTsf.position = Vector2.Lerp(startPos, toPos, commonCurve.Evaluate(t));
            }, () =>
            {
                titleTsf.position = toPos;
            });
        }

        #endregion

        /// <summary>
        /// Stops any slide in progress and clears rollCoro, so that Roll works again once the first
        /// item is loaded.
        /// </summary>
        private void LoadConfig()
        {
            if (isLoading) return;
            isLoading = true;
            news.Clear();
            currentIndex = -1;

            if (rollCoro != null)
                StopCoroutine(rollCoro);
            rollCoro = null;

            // Both images show the loading texture and sit on the button until captions arrive.
            mainImage.texture = transitImage.texture = loadingCaptionTexture;
            mainImage.transform.position = transitImage.transform.position = mainButton.transform.position;

            CoroutineUtil.StartSingleCoroutine(this, ILoadConfig());
        }

        private IEnumerator ILoadConfig()
        {
            bool isLoadFirstCaption = false;

            foreach (string url in urls)
            {
                // For example, "a/b/pc" gives "a/b", so caption "x.png" is requested as
                // "a/b/x.png" via Path.Combine.
                string rootPath = url.Substring(0, url.LastIndexOf('/'));
                using var configRequest = UnityWebRequest.Get(url);
                yield return configRequest.SendWebRequest();
                // A failed config download or parse skips only that URL. Later URLs are still
                // tried.
                if (!string.IsNullOrEmpty(configRequest.error))
                {
                    Debug.LogError("广告配置下载失败 " + url);
                    continue;
                }

                string json = configRequest.downloadHandler.text;
                NewsConfig config = GetNewsConfig(json);
                if (config == null)
                {
                    Debug.LogError("广告配置加载失败 " + url);
                    continue;
                }

                foreach (var n in config.news)
                {
                    using var captionRequest = UnityWebRequest.Get(Path.Combine(rootPath, n.caption));
                    yield return captionRequest.SendWebRequest();
                    // Items whose caption download fails are left out of the list entirely. Items
                    // whose image fails to decode are kept and shown with failCaptionTexture.
                    if (!string.IsNullOrEmpty(captionRequest.error))
                    {
                        Debug.LogError("Caption下载失败 " + n.title);
                        continue;
                    }

                    n.LoadCaptionTexture(captionRequest.downloadHandler.data);
                    news.Add(n);
                    // The first item is shown right away (index -1 + 1 = 0) instead of waiting for
                    // every download.
                    if (!isLoadFirstCaption)
                    {
                        isLoadFirstCaption = true;
                        Roll(1);
                    }
                }
            }

            // Clearing the flag allows LoadConfig to run again. The final Roll advances to the
            // next item, but it does nothing if a slide is still running.
            isLoading = false;
            Roll(1);
        }

        private NewsConfig GetNewsConfig(string json)
        {
            try
            {
                return JsonUtility.FromJson<NewsConfig>(json);
            }
            catch
            {
                return null;
            }
        }

        private void OpenURL()
        {
            // Clicks during a slide are ignored, so the URL always matches the caption that is
            // fully in view.
            if (rollCoro != null || news.Count == 0)
                return;

            Application.OpenURL(news[currentIndex].url);
        }

        /// <summary>
        /// Wraps any index into 0..count-1. With count 3, -1 % 3 = -1 becomes 3 + (-1) = 2, and 3
        /// becomes 0. The count must be non-zero, which Roll ensures.
        /// </summary>
        private int GetIndex(int index)
        {
            int count = news.Count;
            index = index % count;
            if (index < 0)
            {
                index = count + index;
            }
            return index;
        }

        /// <summary>
        /// Moves by dir items (+1 next, -1 previous). It puts the new caption on transitImage
        /// before the slide starts, so the incoming image is ready.
        /// </summary>
        public void Roll(int dir)
        {
            if (rollCoro != null || news.Count == 0)
                return;

            autoRollCounter = 0;
            currentIndex = GetIndex(currentIndex + dir);
            transitImage.texture = news[currentIndex].captionTexture ?? failCaptionTexture;
            rollCoro = StartCoroutine(IRoll(dir));
        }

        private IEnumerator IRoll(int dir)
        {
            // The main image slides off toward -dir while the transit image enters from the +dir
            // side. With width 400 and dir 1, main goes to x = -400 and transit goes from x = 400
            // to the button's position.
            Vector3 normalPos = mainButton.transform.localPosition;

            float width = mainImage.rectTransform.rect.width;
            Vector2 fromPos_Main = mainImage.transform.localPosition;
            Vector2 toPos_Main = new Vector2(dir * -width, normalPos.y);

            Vector2 fromPos_Second = new Vector2(dir * width, normalPos.y);
            Vector2 toPos_Second = normalPos;

            yield return CoroutineUtil.IWhile(rollDuration, (t) =>
            {
                float v = commonCurve.Evaluate(t);
                mainImage.transform.localPosition = Vector2.Lerp(fromPos_Main, toPos_Main, v);
                transitImage.transform.localPosition = Vector2.Lerp(fromPos_Second, toPos_Second, v);
            }, () =>
            {
                mainImage.transform.localPosition = toPos_Second;
                transitImage.transform.localPosition = toPos_Main;
                Texture t = mainImage.texture;
                mainImage.texture = transitImage.texture;
                transitImage.texture = t;
            });

            // An empty title falls back to the item's content text.
            string title = news[currentIndex].title;
            if (string.IsNullOrEmpty(title))
                title = news[currentIndex].content;

            titleTsf.Find("Text").GetComponent<Text>().text = title;

            // Clearing the lock last ensures the title text is already updated when a waiting
            // ITitleEnter resumes.
            rollCoro = null;
        }
    }
}

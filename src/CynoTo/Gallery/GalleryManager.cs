/*
 * Drives the gallery screen for one of three girls, chosen by a 1-based ID. Init fills in several
 * parts: the header, the two tabs for the other girls, and the portrait with its skin icons. It
 * then resets both panels to page 0 and opens the CG panel. The CG and movie panels each page
 * through the girl's configured ID list four entries at a time, showing locked sprites for entries
 * SaveManager has not unlocked. Opening an unlocked entry first runs a dialogue named after it,
 * then hands the CG or movie to its controller when the dialogue finishes. Skin choices are saved
 * through SaveManager and pushed to the matching Gallery_Portrait.
 */
using DG.Tweening;
using CynoTo.Lobby;
using EasyExcelGenerated;
using UnityEngine;
using UnityEngine.UI;

namespace CynoTo.Gallery
{
    public class GalleryManager : MonoBehaviour
    {
        [Header("Common")]
        // 头部名字
        public Text nameTxt;
        public Image nameBgImg;

        // 立绘
        public Gallery_Portrait[] portraits;

        // 可穿戴皮肤
        public Image[] skinImgs;
        /// <summary>
        /// Shown in place of the icon of any skin this girl has not unlocked.
        /// </summary>
        public Sprite skinLockedSpr;
        /// <summary>
        /// Restarted by ChangeSkin only when the worn skin actually changes.
        /// </summary>
        public ParticleSystem effect_changeSkin;

        // Tab切换
        public Text[] tabNameTxts;
        /// <summary>
        /// Together with tabNameTxts, slot 0 holds the lower-ID other girl and slot 1 the higher
        /// one, the same order OnSwitchTab reads back.
        /// </summary>
        public Image[] tabBgImgs;

        // 面板切换
        public Image[] panelSwitchTabImgs;
        /// <summary>
        /// Index 0 is the unselected look and index 1 the selected look, as OnSwitchCGPanel and
        /// OnSwitchMoviePanel apply them; moviePanelSwitchTabSprs uses the same order.
        /// </summary>
        public Sprite[] cgPanelSwitchTabSprs;
        public Sprite[] moviePanelSwitchTabSprs;

        /// <summary>
        /// Shown only when GameManager's patchAB flag is set, checked on every Init.
        /// </summary>
        public GameObject panelTab;

        /// <summary>
        /// Replayed from its reset state on every Init; OnDisableAnimation turns it off, so
        /// PlayAnimation enables it first.
        /// </summary>
        public Animator anim;

        // DLC锁
        public GameObject dlcRquired;

        // CG面板
        public GameObject cgPanel;
        // 视频面板
        public GameObject moviePanel;

        // 视频 红点
        public GameObject movieDot;

        [Header("CG Panel")]
        // 缩略图
        public Image[] cg_thumbnails;
        public Sprite cg_thumbnaiLockedSpr;
        // 翻页按钮
        public GameObject cg_prePageBtn;
        public GameObject cg_nextPageBtn;
        // 点
        public Image[] cg_pointImgs;
        /// <summary>
        /// Index 0 marks the current page, index 1 every other page.
        /// </summary>
        public Sprite[] cg_pointSprs;

        // CG播放控制器
        public CGController cgControler;

        [Header("Movie Panel")]
        // 缩略图
        public Image[] movie_thumbnails;
        public Sprite movie_thumbnaiLockedSpr;
        // 翻页按钮
        public GameObject movie_prePageBtn;
        public GameObject movie_nextPageBtn;
        // 点
        public Image[] movie_pointImgs;
        public Sprite[] movie_pointSprs;

        // 视频播放控制器
        public MovieController movieControler;

        /// <summary>
        /// 1-based; portraits[curGirlID - 1] is this girl's portrait, and the tab code and
        /// OnSwitchTab only handle IDs 1 to 3.
        /// </summary>
        private int curGirlID;
        /// <summary>
        /// 0-based page indexes; a page covers four IDs, so page p starts at list index p * 4.
        /// </summary>
        private int cg_curPageIndex;
        /// <summary>
        /// Page count is ceil(count / 4); it is 0 for an empty list, which turns paging off.
        /// </summary>
        private int cg_maxPage;
        private int movie_curPageIndex;
        private int movie_maxPage;

        // 当前girl的所有CG的ID集合
        string[] cgIDs => ConfigManager.Instance.GetGirlByID(curGirlID)?.cgIDs;
        /// <summary>
        /// Both lists are looked up from config on every access, and are null when no girl matches
        /// curGirlID.
        /// </summary>
        string[] movieIDs => ConfigManager.Instance.GetGirlByID(curGirlID)?.movieIDs;

        /// <summary>
        /// The mouse wheel flips CG pages while the CG panel is open and no CG is playing;
        /// scrolling up (positive y) goes back a page, down goes forward. The movie panel has no
        /// wheel paging.
        /// </summary>
        void Update()
        {
            if (cgPanel.activeSelf && !cgControler.gameObject.activeSelf)
            {
                var y = Input.mouseScrollDelta.y;
                if (y != 0)
                {
                    OnSwitchCGPage(y > 0 ? -1 : 1);
                }
            }
        }

        /// <summary>
        /// Must run before the panels are used, since it sets curGirlID and the page counts they
        /// read.
        /// </summary>
        public void Init(int girlID)
        {
            this.curGirlID = girlID;

            // 初始化标题和背景颜色
            Girl girl = ConfigManager.Instance.GetGirlByID(curGirlID);

            ColorUtility.TryParseHtmlString(girl.color, out Color nameBgColor);
            nameTxt.text = ConfigManager.Instance.GetLocalizationValueByKey(girl.name);
            nameBgImg.color = nameBgColor;

            // 更改Tab里的名字

            switch (curGirlID)
            {
                // Each case fills the two tabs with the other girls in ascending ID order; for
                // example girl 2 puts girl 1 in tab 0 and girl 3 in tab 1. Any other ID leaves the
                // tabs unchanged.
                case 1:
                    // 1
                    girl = ConfigManager.Instance.GetGirlByID(2);
                    tabNameTxts[0].text = ConfigManager.Instance.GetLocalizationValueByKey(girl.name);
                    ColorUtility.TryParseHtmlString(girl.color, out nameBgColor);
                    tabBgImgs[0].color = nameBgColor;

                    // 2
                    girl = ConfigManager.Instance.GetGirlByID(3);
                    tabNameTxts[1].text = ConfigManager.Instance.GetLocalizationValueByKey(girl.name);
                    ColorUtility.TryParseHtmlString(girl.color, out nameBgColor);
                    tabBgImgs[1].color = nameBgColor;
                    break;

                case 2:
                    // 0
                    girl = ConfigManager.Instance.GetGirlByID(1);
                    tabNameTxts[0].text = ConfigManager.Instance.GetLocalizationValueByKey(girl.name);
                    ColorUtility.TryParseHtmlString(girl.color, out nameBgColor);
                    tabBgImgs[0].color = nameBgColor;

                    // 2
                    girl = ConfigManager.Instance.GetGirlByID(3);
                    tabNameTxts[1].text = ConfigManager.Instance.GetLocalizationValueByKey(girl.name);
                    ColorUtility.TryParseHtmlString(girl.color, out nameBgColor);
                    tabBgImgs[1].color = nameBgColor;
                    break;

                case 3:
                    // 0
                    girl = ConfigManager.Instance.GetGirlByID(1);
                    tabNameTxts[0].text = ConfigManager.Instance.GetLocalizationValueByKey(girl.name);
                    ColorUtility.TryParseHtmlString(girl.color, out nameBgColor);
                    tabBgImgs[0].color = nameBgColor;

                    // 1
                    girl = ConfigManager.Instance.GetGirlByID(2);
                    tabNameTxts[1].text = ConfigManager.Instance.GetLocalizationValueByKey(girl.name);
                    ColorUtility.TryParseHtmlString(girl.color, out nameBgColor);
                    tabBgImgs[1].color = nameBgColor;
                    break;
            }

            // 更改立绘
            for (int i = 0; i < portraits.Length; i++)
            {
                // Only the portrait at index curGirlID - 1 stays active.
                portraits[i].gameObject.SetActive((i + 1) == curGirlID);

                // 更改立绘皮肤ICON
                if ((i + 1) == curGirlID)
                {
                    var p = portraits[i];
                    for (int j = 0; j < skinImgs.Length; j++)
                    {
                        // Icons beyond this portrait's skin count are hidden; the rest show the
                        // skin's icon if unlocked for this girl, else skinLockedSpr.
                        skinImgs[j].gameObject.SetActive(j < p.skins.Length);

                        if (j < p.skins.Length)
                            skinImgs[j].sprite = SaveManager.IsGirlSkinUnlocked(curGirlID, j) ? p.skins[j].iconSpr : skinLockedSpr;
                    }
                }
            }

            cg_curPageIndex = 0; // 当前面板的页码设置为0
            // For example 9 CG IDs give ceil(2.25) = 3 pages.
            cg_maxPage = Mathf.CeilToInt(cgIDs.Length / 4.0f); // 4格一页，总页数
            movie_curPageIndex = 0; // 当前面板的页码设置为0
            movie_maxPage = Mathf.CeilToInt(movieIDs.Length / 4.0f); // 4格一页，总页数
            // The saved skin is passed in, so ChangeSkin sees no change and does not play the
            // change effect here.
            ChangeSkin(SaveManager.GetGirlSkinByID(curGirlID)); // 刷新立绘皮肤
            PlayAnimation(); // 播放换妹出来时的动画
            // Every Init, including a tab switch, returns to the CG panel on its first page.
            OnSwitchCGPanel(); // 刷新CG面板
            panelTab.SetActive(GameManager.Instance.patchAB);
        }

        // CG面板：刷新缩略图
        public void UpdateCGPanel()
        {
            // Returns without touching the panel when the girl has no config entry.
            if (cgIDs == null)
                return;
            // dlcRquired is shared by both panels, so whichever panel refreshed last decides
            // whether it shows.
            dlcRquired.SetActive(cgIDs.Length == 0);
            // 刷新缩略图显示
            for (int i = 0; i < cg_thumbnails.Length; i++)
            {
                int startingIndex = cg_curPageIndex * 4; // ID从当前页面的起始
                // Slot i shows only if an ID remains for it; with 9 IDs on page 2, startingIndex
                // is 8 and only slot 0 shows.
                if (i < (cgIDs.Length - startingIndex))
                {
                    string cgName = cgIDs[startingIndex + i];
                    var cg = ConfigManager.Instance.GetCG(cgName);
                    Sprite unlockSpr = ConfigManager.Instance.GetSprite(cg?.thumbnail);
                    // The "cg_" key prefix must match the one OnOpenCGIndex checks.
                    cg_thumbnails[i].sprite = SaveManager.IsUnlocked("cg_" + cgName) ? unlockSpr : cg_thumbnaiLockedSpr;
                    cg_thumbnails[i].gameObject.SetActive(true);
                }
                else
                {
                    cg_thumbnails[i].gameObject.SetActive(false);
                }
                // Restarted on hidden slots too, so every slot replays its tween on each refresh.
                cg_thumbnails[i].GetComponent<DOTweenAnimation>().DORestart();
            }

            // 刷新翻页按钮
            cg_prePageBtn.SetActive(cg_curPageIndex > 0);
            // With cg_maxPage 0 neither page button shows.
            cg_nextPageBtn.SetActive(cg_curPageIndex < cg_maxPage - 1);

            // 刷新页数显示
            for (int i = 0; i < cg_pointImgs.Length; i++)
            {
                // Dots past the page count are hidden; only the current page's dot replays its
                // tween.
                cg_pointImgs[i].gameObject.SetActive(i < cg_maxPage);
                cg_pointImgs[i].sprite = cg_pointSprs[i == cg_curPageIndex ? 0 : 1];

                if (i == cg_curPageIndex)
                    cg_pointImgs[i].GetComponent<DOTweenAnimation>().DORestart();
            }

            // Also plays on panel switches and on Init, since those refresh through here.
            GameManager.Instance.soundManager.Play("翻页", 1);
        }

        // Movie面板：刷新缩略图
        public void UpdateMoviePanel()
        {
            if (movieIDs == null)
                return;

            // Works like UpdateCGPanel, but the thumbnail sprite comes straight from the movie
            // config entry instead of ConfigManager.GetSprite, and the unlock key prefix is
            // "movie_".
            dlcRquired.SetActive(movieIDs.Length == 0);
            // 刷新缩略图显示
            for (int i = 0; i < movie_thumbnails.Length; i++)
            {
                int startingIndex = movie_curPageIndex * 4; // ID从当前页面的起始
                if (i < (movieIDs.Length - startingIndex))
                {
                    string movieName = movieIDs[startingIndex + i];
                    var movie = ConfigManager.Instance.GetMovie(movieName);
                    Sprite unlockSpr = movie?.thumbnail;
                    movie_thumbnails[i].sprite = SaveManager.IsUnlocked("movie_" + movieName) ? unlockSpr : movie_thumbnaiLockedSpr;
                    movie_thumbnails[i].gameObject.SetActive(true);
                }
                else
                {
                    movie_thumbnails[i].gameObject.SetActive(false);
                }
                movie_thumbnails[i].GetComponent<DOTweenAnimation>().DORestart();
            }

            // 刷新翻页按钮
            movie_prePageBtn.SetActive(movie_curPageIndex > 0);
            movie_nextPageBtn.SetActive(movie_curPageIndex < movie_maxPage - 1);

            // 刷新页数显示
            for (int i = 0; i < movie_pointImgs.Length; i++)
            {
                movie_pointImgs[i].gameObject.SetActive(i < movie_maxPage);
                movie_pointImgs[i].sprite = movie_pointSprs[i == movie_curPageIndex ? 0 : 1];

                if (i == movie_curPageIndex)
                    movie_pointImgs[i].GetComponent<DOTweenAnimation>().DORestart();
            }

            GameManager.Instance.soundManager.Play("翻页", 1);
        }

        // ==== 皮肤 ====

        // 对立绘进行穿戴
        public void ChangeSkin(int index)
        {
            // Compared against the saved skin before it is overwritten below; toggling the effect
            // object off and on restarts it.
            if (index != SaveManager.GetGirlSkinByID(curGirlID))
            {
                effect_changeSkin.gameObject.SetActive(false);
                effect_changeSkin.gameObject.SetActive(true);
            }

            // 保存当前穿戴皮肤信息
            SaveManager.SetGirlCurSkin(curGirlID, index);

            // 更改立绘
            portraits[curGirlID - 1].ChangeSkin(index);

            // 变更顶部ICON小显
            for (int i = 0; i < skinImgs.Length; i++)
            {
                // Child 0 of each icon serves as the selected marker; only the worn skin's marker
                // is shown.
                skinImgs[i].transform.GetChild(0).gameObject.SetActive(i == index);
            }
        }

        // ==== 动画 ====

        // 播放：动画
        private void PlayAnimation()
        {
            anim.enabled = true;
            // Rebind resets the animator so the entrance plays from its start each time.
            anim.Rebind(); // 复原动画
            anim.Play(0);
        }

        // 播放：CG动画
        public void LoadCG(CG cg)
        {
            // A null CG closes the CG view; OnCloseCG uses this path.
            if (cg == null)
            {
                cgControler.Close();
                return;
            }
            cgControler.Init(cg);

            GameManager.Instance.soundManager.Play("打开CG", 1);
        }

        // 播放：Movie动画
        public void LoadMovie(Movie movie)
        {
            // A null movie closes the movie view.
            if (movie == null)
            {
                movieControler.Close();
                return;
            }
            movieControler.Init(movie);

            GameManager.Instance.soundManager.Play("打开Movie", 1);
        }

        // ==== 按钮事件 ====

        // 切换Tab
        public void OnSwitchTab(int index)
        {
            // Maps the tab slot back to a girl ID using the same order Init used to label the
            // tabs, then re-inits for that girl.
            switch (curGirlID)
            {
                case 1: // 当前是1，按下的是2，0代表妹子2，1代表妹子3
                    if (index == 0) Init(2);
                    if (index == 1) Init(3);
                    break;

                case 2: // 当前是2，按下的是1，用0代表妹子1，1代表妹子3
                    if (index == 0) Init(1);
                    if (index == 1) Init(3);
                    break;

                case 3: // 当前是3，按下的是1，0代表妹子1，1代表妹子2
                    if (index == 0) Init(1);
                    if (index == 1) Init(2);
                    break;
            }

            // The movie dot is hidden after every tab press, whether or not the girl changed.
            SetGalleryMovieButtonDotVisible(false);
            GameManager.Instance.soundManager.Play("翻页", 1);
        }

        // 切换CG Page
        public void OnSwitchCGPage(int dir)
        {
            // With no pages there is nothing to flip.
            if (cg_maxPage == 0)
                return;

            // 翻到第一页或最后一页后不能再翻
            if ((dir == -1 && cg_curPageIndex == 0) || (dir == 1 && cg_curPageIndex == (cg_maxPage - 1)))
                return;

            // For example, on page 1 of 3 with dir 1 the index becomes 2 and the panel is redrawn.
            cg_curPageIndex = Mathf.Clamp(cg_curPageIndex + dir, 0, cg_maxPage - 1);
            UpdateCGPanel();
        }

        // 切换Movie Page
        public void OnSwitchMoviePage(int dir)
        {
            if (movie_maxPage == 0)
                return;

            // 翻到第一页或最后一页后不能再翻
            if ((dir == -1 && movie_curPageIndex == 0) || (dir == 1 && movie_curPageIndex == (movie_maxPage - 1)))
                return;

            // Same bounds rule as CG paging, applied to the movie list.
            movie_curPageIndex = Mathf.Clamp(movie_curPageIndex + dir, 0, movie_maxPage - 1);
            UpdateMoviePanel();
        }

        // 切换面板：CG
        public void OnSwitchCGPanel()
        {
            cgPanel.SetActive(true);
            moviePanel.SetActive(false);

            panelSwitchTabImgs[0].sprite = cgPanelSwitchTabSprs[1];
            panelSwitchTabImgs[1].sprite = moviePanelSwitchTabSprs[0];

            UpdateCGPanel();
        }

        // 切换面板：Movie
        public void OnSwitchMoviePanel()
        {
            cgPanel.SetActive(false);
            moviePanel.SetActive(true);

            panelSwitchTabImgs[0].sprite = cgPanelSwitchTabSprs[0];
            panelSwitchTabImgs[1].sprite = moviePanelSwitchTabSprs[1];

            UpdateMoviePanel();
        }

        // 打开CG索引
        public void OnOpenCGIndex(int id)
        {
            // Slot id maps to list index page * 4 + id; slot 2 on page 1 is index 6.
            var cgName = cgIDs[cg_curPageIndex * 4 + id];
            if (SaveManager.IsUnlocked("cg_" + cgName))
            {
                // The CG is loaded only in the completion callback, after the dialogue named after
                // it has run.
                GameManager.Instance.dialogueManager.StartDialogue(cgName, () =>
                {
                    LoadCG(ConfigManager.Instance.GetCG(cgName));
                });
            }
            else
            {
                // Locked entries only play the button sound.
                GameManager.Instance.soundManager.Play("按钮音", 1);
            }
        }

        // 打开Movie索引
        public void OnOpenMovieIndex(int id)
        {
            var movieName = movieIDs[movie_curPageIndex * 4 + id];
            if (SaveManager.IsUnlocked("movie_" + movieName))
            {
                // As with CGs, the movie is loaded only once its dialogue finishes.
                GameManager.Instance.dialogueManager.StartDialogue(movieName, () =>
                {
                    LoadMovie(ConfigManager.Instance.GetMovie(movieName));
                });
            }
            else
            {
                GameManager.Instance.soundManager.Play("按钮音", 1);
            }
        }

        // 按下立绘
        public void OnClickPortrait()
        {
            // curGirlID - 1 matches the portrait Init activated.
            portraits[curGirlID - 1].PlayClip();
        }

        // 切换皮肤
        public void OnChangeSkin(int index)
        {
            // Locked skins play the button sound and keep the current skin.
            if (!SaveManager.IsGirlSkinUnlocked(curGirlID, index))
            {
                GameManager.Instance.soundManager.Play("按钮音", 1);
                return;
            }

            this.ChangeSkin(index);

            GameManager.Instance.soundManager.Play("换皮肤", 1);
        }

        // 按下CG关闭按钮
        public void OnCloseCG()
        {
            LoadCG(null);
        }

        // 打开：画廊
        public void OnOpen()
        {
            this.gameObject.SetActive(true);
            // Entering the gallery clears the gallery dot on the main UI.
            GameManager.Instance.uiManager.SetGalleryButtonDotVisible(false);
            Init(DataManager.curGirlID);
        }

        // 关闭：画廊
        public void OnClose()
        {
            this.gameObject.SetActive(false);
            // Lets the lobby's girl selector pick up skins changed here; skipped when no
            // LobbyManager instance exists.
            LobbyManager.Instance?.girlSelectorManager.UpdateSkins();
        }

        // 关闭立绘播放动画
        public void OnDisableAnimation()
        {
            // Turned back on by PlayAnimation at the next Init.
            anim.enabled = false;
        }

        // 设置视频图标的红点显隐
        public void SetGalleryMovieButtonDotVisible(bool visible)
        {
            movieDot.SetActive(visible);
        }
    }
}

/*
 * Runs the ad banner scene and checks how it loads its lists, rolls, reacts to hover and opens
 * links. The base scene gets three list addresses from a shared local news server. Each test
 * either steps the host frame by frame or runs scripted commands such as waits, clicks and pointer
 * enter/exit on named objects. It then reads the banner's public fields, the arrow images and the
 * printed log.
 */
using System.Linq;
using TORRINOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BannerTests : SceneTest, IClassFixture<NewsServer>
    {
        /// <summary>
        /// The property calls Find on every read, so after a scene is rebuilt it reaches the new
        /// banner.
        /// </summary>
        static AdBanner Banner => Find<AdBanner>("Banner");
        static string Title => Banner.titleTsf.Find("Text").GetComponent<Text>().text;

        // A list that fails, a list that is not JSON, then the news list.
        public BannerTests(NewsServer server) : base(server.Url + "missing.json", server.Url + "broken.png", server.Url + "news.json") { }

        [Fact]
        public void LoadingSkipsBadListsAndCaptionsAndShowsTheFirstItemAsItArrives()
        {
            // Steps at most 50 frames and stops as soon as one item exists. This catches the
            // moment the first item arrives, while the other captions are still loading.
            for (int i = 0; i < 50 && Banner.news.Count == 0; i++)
                Host.RunFrame();
            Assert.Single(Banner.news);
            Assert.Same(Banner.news[0].captionTexture, Banner.transitImage.texture);

            Run("wait 1");
            Assert.Contains("广告配置下载失败 " + Banner.urls[0], Printed);
            Assert.Contains("广告配置加载失败 " + Banner.urls[1], Printed);
            // The second item has no title and the third caption never loads. Its texture stays
            // null, and the next test shows it with failCaptionTexture.
            Assert.Equal(new[] { "Summer event", "", "Broken caption" }, Banner.news.Select(n => n.title));
            Assert.Equal(new[] { 64, 48 }, Banner.news.Take(2).Select(n => n.captionTexture.width));
            Assert.Null(Banner.news[2].captionTexture);
            Assert.Same(Banner.news[0].captionTexture, Banner.mainImage.texture);
            Assert.Equal("Summer event", Title);
        }

        [Fact]
        public void TheArrowsRollBothWaysWithWrap()
        {
            // A wait of 0.4 s lets each roll finish. Next goes Summer event, Patch 1.2 notes,
            // Broken caption, then wraps to Summer event; Previous from the first item wraps to
            // the last.
            Run("wait 1", "click Next", "wait 0.4");
            Assert.Equal("Patch 1.2 notes", Title);
            Run("click Next", "wait 0.4");
            Assert.Same(Banner.failCaptionTexture, Banner.mainImage.texture);
            Assert.Equal("Broken caption", Title);
            Run("click Next", "wait 0.4");
            Assert.Equal("Summer event", Title);
            Run("click Previous", "wait 0.4");
            Assert.Equal("Broken caption", Title);
        }

        [Fact]
        public void HoverScalesTheCaptionShowsTheTitleAndPausesTheAutoRoll()
        {
            // Four seconds of hover leave the first item in place. After exit, another 2.5 s is
            // enough for the auto-roll to reach the second item.
            Run("wait 1", "enter Caption", "wait 4");
            Assert.Equal(new Vector3(1.05f, 1.05f, 1), Banner.mainButton.transform.localScale);
            Assert.Equal(Banner.titleShowPoint.position, Banner.titleTsf.position);
            Assert.Equal("Summer event", Title);

            Run("exit Caption", "wait 0.5");
            Assert.Equal(Vector3.one, Banner.mainButton.transform.localScale);
            Assert.Equal(Banner.titleHidePoint.position, Banner.titleTsf.position);
            Run("wait 2.5");
            Assert.Equal("Patch 1.2 notes", Title);
        }

        [Fact]
        public void TheArrowsFadeInOnHoverOnlyWithMoreThanOneItem()
        {
            Run("wait 1", "enter Next", "wait 0.4");
            Assert.Equal(1, Find<Image>("Next").color.a);
            Run("exit Next", "wait 0.6");
            Assert.Equal(0, Find<Image>("Next").color.a);

            // The same hover is repeated on a scene built afresh, and there the arrow must stay
            // fully transparent.
            Example.Scene.Build();
            Run("wait 1", "enter Next", "wait 0.4");
            Assert.Equal(0, Find<Image>("Next").color.a);
        }

        [Fact]
        public void AClickOpensTheCurrentItemButNotDuringARollOrWithNoNews()
        {
            // The first click comes before any item has loaded and the last one during the roll
            // started by Next, so neither may open a link. The click after 0.4 s opens the second
            // item.
            Run("click Caption", "wait 1", "click Next", "click Caption");
            Assert.DoesNotContain("Open URL", Printed);
            Run("wait 0.4", "click Caption");
            Assert.Contains("Open URL: https://news.example/patch", Printed);
        }
    }
}

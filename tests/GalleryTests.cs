/*
 * Drives the gallery through commands that call its handler methods, then checks the visible
 * result: girl name, tab labels and colours, portrait skins, paged CG and movie thumbnails, the CG
 * viewer and the movie player. Unlocks come from PlayerPrefs keys such as skin_1_1, cg_C5 or
 * movie_M1, written before OnOpen because every test starts with an empty save. The helpers read
 * sprite and Spine skin names from objects found by name, so the assertions depend on the scene's
 * object names. With patchAB set on GameManager the panel tab shows; without it, as on a plain
 * open, it stays hidden.
 */
using System.Linq;
using CynoTo;
using CynoTo.Dialogues;
using CynoTo.Gallery;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GalleryTests : SceneTest
    {
        /// <summary>
        /// Looked up on every access, so it always refers to the current scene's gallery.
        /// </summary>
        static GalleryManager Gallery => Find<GalleryManager>("Gallery");
        /// <summary>
        /// The null-conditional gives null for an Image without a sprite instead of throwing.
        /// </summary>
        static string SpriteOf(string name) => Find<Image>(name).sprite?.name;
        static string SkinOf(string name) => Find<SkeletonGraphic>(name).Skeleton.Skin.Name;

        [Fact]
        public void OpeningShowsTheCurrentGirlOnTheFirstCGPage()
        {
            // Unlocks skin 1 of girl 1, so the second skin image shows its icon while the third
            // stays locked.
            PlayerPrefs.SetInt("skin_1_1", 1);
            Run("call Gallery OnOpen");
            Assert.Equal("Aria", Find<Text>("Name").text);
            Assert.Equal("#FF6F91FF", Find<Image>("NameBg").color.ToString());
            // The two tabs list the other girls in order and leave out the one on show.
            Assert.Equal(new[] { "Bell", "Cleo" }, Gallery.tabNameTxts.Select(t => t.text));
            Assert.Equal(new[] { true, false, false }, Gallery.portraits.Select(p => p.gameObject.activeSelf));
            Assert.Equal(new[] { "icon/girl1_casual", "icon/girl1_swim", "ui/skin_locked" }, Gallery.skinImgs.Take(3).Select(i => i.sprite.name));
            Assert.False(Shown("Skin3"));
            // Child 0 of each skin image marks the worn skin; with no saved choice the first skin
            // is marked.
            Assert.Equal(new[] { true, false, false }, Gallery.skinImgs.Take(3).Select(i => i.transform.GetChild(0).gameObject.activeSelf));
            Assert.True(Gallery.anim.enabled);
            Assert.Equal("#0", Gallery.anim.state);
            Assert.True(Shown("CGPanel") && !Shown("MoviePanel") && !Shown("DLCRequired"));
            // No CG is unlocked, so every thumbnail shows the locked sprite and the first page dot
            // is current.
            Assert.All(Gallery.cg_thumbnails, t => Assert.Equal("ui/thumb_locked", t.sprite.name));
            Assert.Equal("ui/dot_current", SpriteOf("CGPageDot0"));
            Assert.False(Shown("PanelTab"));
            Assert.False(Shown("GalleryButtonDot"));
        }

        [Fact]
        public void TabsSwitchToEachOtherGirl()
        {
            // OnSwitchTab takes an index into the tab list, not a girl ID: from Aria, whose tabs
            // are Bell and Cleo, index 0 gives Bell.
            Run("call Gallery OnOpen", "call Gallery OnSwitchTab 0");
            Assert.Equal("Bell", Find<Text>("Name").text);
            Assert.Equal(new[] { "Aria", "Cleo" }, Gallery.tabNameTxts.Select(t => t.text));
            // Each tab background takes its girl's colour; Aria's matches the NameBg colour seen
            // on a plain open.
            Assert.Equal(new[] { "#FF6F91FF", "#9B59B6FF" }, Gallery.tabBgImgs.Select(t => t.color.ToString()));
            Assert.Equal(new[] { false, true, false }, Gallery.portraits.Select(p => p.gameObject.activeSelf));
            Assert.False(Shown("Skin2"));

            // From Bell the tabs read Aria and Cleo, so index 1 now picks Cleo.
            Run("call Gallery OnSwitchTab 1");
            Assert.Equal("Cleo", Find<Text>("Name").text);
            Assert.Equal(new[] { "Aria", "Bell" }, Gallery.tabNameTxts.Select(t => t.text));
            Assert.True(Shown("Portrait3"));

            // From Cleo the tabs read Aria and Bell, so index 0 returns to Aria, which shows the
            // index is relative to the current list.
            Run("call Gallery OnSwitchTab 0");
            Assert.Equal("Aria", Find<Text>("Name").text);
        }

        [Fact]
        public void ALockedSkinOnlyClicksAndAnUnlockedOneIsWornSavedAndMarked()
        {
            PlayerPrefs.SetInt("skin_1_1", 1);
            // Skin 2 is locked, so the call only prints the click sound; the worn skin and the
            // effect count stay unchanged.
            Run("call Gallery OnOpen", "call Gallery OnChangeSkin 2");
            Assert.Contains("Sound/按钮音", Printed);
            Assert.Equal("casual", SkinOf("Portrait1"));
            Assert.Equal(0, Gallery.effect_changeSkin.plays);

            // Skin 1 is unlocked, so it is worn, saved through SaveManager, its marker moves to
            // the second image, and the change effect plays once.
            Run("call Gallery OnChangeSkin 1");
            Assert.Equal("swim", SkinOf("Portrait1"));
            Assert.Equal(1, SaveManager.GetGirlSkinByID(1));
            Assert.Equal(new[] { false, true, false }, Gallery.skinImgs.Take(3).Select(i => i.transform.GetChild(0).gameObject.activeSelf));
            Assert.Equal(1, Gallery.effect_changeSkin.plays);

            // Choosing the skin already worn does not replay the effect.
            Run("call Gallery OnChangeSkin 1");
            Assert.Equal(1, Gallery.effect_changeSkin.plays);
        }

        [Fact]
        public void ClickingThePortraitPlaysOneOfItsClipsOnTrackOne()
        {
            Run("call Gallery OnOpen", "call Gallery OnClickPortrait", "wait 0.1");
            // Either of the two clips is accepted on track 1, so the choice between them is not
            // fixed.
            Assert.Contains(Find<SkeletonGraphic>("Portrait1").AnimationState.GetCurrent(1).Animation.Name, new[] { "wave", "laugh" });
        }

        [Fact]
        public void TheCGGridPagesByButtonsAndWheelAndShowsTheDLCLockWithoutCGs()
        {
            PlayerPrefs.SetInt("cg_C5", 1);
            // Only C5 is unlocked. Asking for page -1 from the first page keeps the first page:
            // previous is hidden, next is shown, a fourth thumb is visible, and there is no third
            // dot.
            Run("call Gallery OnOpen", "call Gallery OnSwitchCGPage -1");
            Assert.True(!Shown("CGPrevPage") && Shown("CGNextPage") && Shown("CGThumb3") && !Shown("CGPageDot2"));

            // The second page holds only C5, in slot 0, so later thumbs and the next button are
            // hidden and the second dot becomes current.
            Run("call Gallery OnSwitchCGPage 1");
            Assert.Equal("cg/C5_thumb", SpriteOf("CGThumb0"));
            Assert.True(!Shown("CGThumb1") && Shown("CGPrevPage") && !Shown("CGNextPage"));
            Assert.Equal(new[] { "ui/dot", "ui/dot_current" }, new[] { SpriteOf("CGPageDot0"), SpriteOf("CGPageDot1") });

            // The wheel pages too: +1 goes back to the full first page, and -1 returns to the
            // one-item second page.
            Run("wheel 1");
            Assert.True(Shown("CGThumb1"));
            Run("wheel -1");
            Assert.False(Shown("CGThumb1"));

            // Cleo's tab shows the DLC notice, with every thumbnail, dot and page button hidden.
            Run("call Gallery OnSwitchTab 1");
            Assert.True(Shown("DLCRequired"));
            Assert.True(Gallery.cg_thumbnails.Concat(Gallery.cg_pointImgs).All(i => !i.gameObject.activeSelf));
            Assert.True(!Shown("CGPrevPage") && !Shown("CGNextPage"));
        }

        [Fact]
        public void ALockedCGOnlyClicksAndAnUnlockedOneRunsItsDialogueThenOpens()
        {
            PlayerPrefs.SetInt("cg_C1", 1);
            // Only C1 is unlocked; index 1 only clicks and opens no dialogue.
            Run("call Gallery OnOpen", "call Gallery OnOpenCGIndex 1");
            Assert.Contains("Sound/按钮音", Printed);
            Assert.False(Shown("DialoguePanel"));

            // An unlocked CG runs its dialogue first: the portrait enters with the In state, the
            // first line's skin and talk on track 0, and the viewer stays hidden.
            Run("call Gallery OnOpenCGIndex 0");
            var portrait = Find<DialoguePortrait>("DialoguePortrait(Clone)");
            var spine = portrait.skeletonGraphic;
            Assert.Equal(new[] { "Aria", "You found the lighthouse photo?" }, new[] { Find<Text>("Speaker").text, Find<Text>("Content").text });
            Assert.Equal("In", portrait.GetComponent<Animator>().state);
            Assert.Equal("smile", spine.Skeleton.Skin.Name);
            Assert.Equal("talk", spine.AnimationState.GetCurrent(0).Animation.Name);
            Assert.False(Shown("CGViewer"));

            // A left click moves to the next line, which changes the skin and plays nod on track 1
            // while talk keeps running on track 0.
            Run("mouse 0", "wait 0.1");
            Assert.Equal("Then let me show you the rest.", Find<Text>("Content").text);
            Assert.Equal("normal", spine.Skeleton.Skin.Name);
            Assert.Equal("nod", spine.AnimationState.GetCurrent(1).Animation.Name);
            // Once nod ends, track 1 holds the empty animation and track 0 is unchanged.
            Run("wait 0.6");
            Assert.Equal("<empty>", spine.AnimationState.GetCurrent(1).Animation.Name);
            Assert.Equal("talk", spine.AnimationState.GetCurrent(0).Animation.Name);

            // A click past the last line plays Out and destroys the portrait, which makes Unity's
            // == null true. It also hides the panel and opens the viewer on C1's first image.
            Run("mouse 0");
            Assert.Equal("Out", portrait.GetComponent<Animator>().state);
            Assert.True(portrait == null);
            Assert.False(Shown("DialoguePanel"));
            Assert.True(Shown("CGViewer"));
            Assert.Equal("cg/C1_1", SpriteOf("CGImage"));
        }

        [Fact]
        public void TheCGViewerTurnsWithWrapZoomsPansAndCloses()
        {
            PlayerPrefs.SetInt("cg_C5", 1);
            // C5 is the first thumb on page two, so index 0 after paging opens it, and the viewer
            // appears with no dialogue panel.
            Run("call Gallery OnOpen", "call Gallery OnSwitchCGPage 1", "call Gallery OnOpenCGIndex 0");
            Assert.True(Shown("CGViewer") && !Shown("DialoguePanel"));
            Assert.Equal("cg/C5_1", SpriteOf("CGImage"));
            // Left click and RightArrow step forward, right click and LeftArrow step back,
            // wrapping over C5's two images: forward from _2 gives _1, and back from _1 gives _2.
            Run("mouse 0");
            Assert.Equal("cg/C5_2", SpriteOf("CGImage"));
            Run("key RightArrow");
            Assert.Equal("cg/C5_1", SpriteOf("CGImage"));
            Run("mouse 1");
            Assert.Equal("cg/C5_2", SpriteOf("CGImage"));
            Run("key LeftArrow");
            Assert.Equal("cg/C5_1", SpriteOf("CGImage"));

            var image = Find<Image>("CGImage").transform;
            // Wheel zoom eases in, so two seconds after one notch the scale is still between 1 and
            // 2.
            Run("wait 1", "wheel 1", "wait 2");
            Assert.InRange(image.localScale.x, 1.1f, 1.9f);
            // A hundred W presses hold zoom at exactly 2, and a hundred S presses bring it down to
            // exactly 1.
            for (int i = 0; i < 100; i++)
                Run("key W");
            Assert.Equal(2, image.localScale.x);
            // At scale 2 with the pointer at (0,0), the image pans and after four seconds settles
            // inside the asserted local ranges.
            Run("pointer 0 0", "wait 4");
            Assert.InRange(image.localPosition.x, 950, 960);
            Assert.InRange(image.localPosition.y, 530, 540);
            for (int i = 0; i < 100; i++)
                Run("key S");
            Assert.Equal(1, image.localScale.x);

            Run("key Escape");
            Assert.False(Shown("CGViewer"));
            // OnCloseCG closes the viewer just as Escape does.
            Run("call Gallery OnOpenCGIndex 0", "call Gallery OnCloseCG");
            Assert.False(Shown("CGViewer"));
        }

        [Fact]
        public void TheMoviePanelShowsThumbnailsAndTurnsPages()
        {
            GameManager.Instance.patchAB = true;
            PlayerPrefs.SetInt("movie_M1", 1);
            // The movie list is replaced with five IDs, only M1 unlocked. The first page shows a
            // fourth slot and the second page starts at the fifth ID, so four per page leaves M1
            // alone on page two.
            ConfigManager.Instance.GetGirlByID(1).movieIDs = new[] { "M1", "M2", "M2", "M2", "M1" };
            Run("call Gallery OnOpen");
            Assert.True(Shown("PanelTab"));
            Run("call Gallery OnSwitchMoviePanel");
            Assert.True(Shown("MoviePanel") && !Shown("CGPanel"));
            Assert.Equal(new[] { "ui/tab_cg_off", "ui/tab_movie_on" }, Gallery.panelSwitchTabImgs.Select(i => i.sprite.name));
            Assert.Equal(new[] { "movie/M1_thumb", "ui/thumb_locked" }, new[] { SpriteOf("MovieThumb0"), SpriteOf("MovieThumb1") });
            Assert.True(Shown("MoviePageDot1") && !Shown("MoviePrevPage") && Shown("MovieNextPage"));

            // Two forward steps stop on the last page instead of going past it.
            Run("call Gallery OnSwitchMoviePage 1", "call Gallery OnSwitchMoviePage 1");
            Assert.Equal("movie/M1_thumb", SpriteOf("MovieThumb0"));
            Assert.True(!Shown("MovieThumb1") && Shown("MoviePrevPage") && !Shown("MovieNextPage"));
            Assert.Equal("ui/dot_current", SpriteOf("MoviePageDot1"));

            Run("call Gallery OnSwitchMoviePage -1");
            Assert.True(Shown("MovieThumb3"));
        }

        [Fact]
        public void AnUnlockedMoviePlaysItsClipsVoicesEventsSkinsAndSpeedUntilClosed()
        {
            PlayerPrefs.SetInt("movie_M1", 1);
            // Index 1 is not unlocked, so it only clicks and neither the player nor a dialogue
            // opens.
            Run("call Gallery OnOpen", "call Gallery OnSwitchMoviePanel", "call Gallery OnOpenMovieIndex 1");
            Assert.Contains("Sound/按钮音", Printed);
            Assert.False(Shown("MoviePlayer") || Shown("DialoguePanel"));

            Run("call Gallery OnOpenMovieIndex 0", "mouse 0", "mouse 0");
            var graphic = Find<Movie>("M1(Clone)").graphic;
            var state = graphic.AnimationState;
            Assert.True(Shown("MoviePlayer"));
            Assert.Equal(new[] { "start", "wind" }, new[] { state.GetCurrent(0).Animation.Name, state.GetCurrent(1).Animation.Name });
            Assert.Contains("Sound: voice/M1_start", Printed);
            // MovieSkin1 shows the night icon and MovieSkin2 is hidden.
            Assert.Equal("movie/skin_night", SpriteOf("MovieSkin1"));
            Assert.False(Shown("MovieSkin2"));

            // Timed events fire during playback: the splash sound is printed by 1.1 seconds, and
            // about a second later start has given way to loop with its own voice line.
            Run("wait 1.1");
            Assert.Contains("Sound: sfx/splash", Printed);
            Run("wait 1");
            Assert.Equal("loop", state.GetCurrent(0).Animation.Name);
            Assert.Contains("Sound: voice/M1_loop", Printed);

            Run("call MoviePlayer OnPlayClip 2", "wait 3");
            Assert.Equal("finale", state.GetCurrent(0).Animation.Name);
            // Both calls act on the live graphic: skin 1 is night, and speed 2 sets timeScale to
            // 2.
            Run("call MoviePlayer OnChangeSkin 1", "call MoviePlayer OnChangeSpeed 2");
            Assert.Equal("night", graphic.Skeleton.Skin.Name);
            Assert.Equal(2, graphic.timeScale);

            // Close hides the player and destroys the movie instance.
            Run("call MoviePlayer Close");
            Assert.False(Shown("MoviePlayer"));
            Assert.Null(Host.Find("M1(Clone)"));
        }

        [Fact]
        public void ClosingTheGalleryPutsTheSavedSkinsOnTheLobbyPortraits()
        {
            PlayerPrefs.SetInt("skin_1_1", 1);
            // Only girl 1 changed skin, so after OnClose lobby portrait 1 wears swim and the
            // others keep casual.
            Run("call Gallery OnOpen", "call Gallery OnChangeSkin 1", "call Gallery OnClose");
            Assert.False(Shown("Gallery"));
            Assert.Equal(new[] { "swim", "casual", "casual" }, new[] { 1, 2, 3 }.Select(i => SkinOf("LobbyPortrait" + i)));
        }

        [Fact]
        public void TheIntroEndTurnsTheAnimatorOffUntilTheNextGirl()
        {
            // OnDisableAnimation turns the animator off, and a tab switch turns it back on.
            Run("call Gallery OnOpen", "call Gallery OnDisableAnimation");
            Assert.False(Gallery.anim.enabled);
            Run("call Gallery OnSwitchTab 0");
            Assert.True(Gallery.anim.enabled);
        }

        [Fact]
        public void TheMovieRedDotShowsUntilATabSwitch()
        {
            GameManager.Instance.patchAB = true;
            // The red dot made visible by the call is cleared by the next tab switch.
            Run("call Gallery OnOpen", "call Gallery SetGalleryMovieButtonDotVisible true");
            Assert.True(Shown("MovieRedDot"));
            Run("call Gallery OnSwitchTab 0");
            Assert.False(Shown("MovieRedDot"));
        }
    }
}

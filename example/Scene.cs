/*
 * Creates the object tree in code and fills every field the scripts read. Build empties Host,
 * makes an inactive root, and adds the managers, the config with two movie prefabs, the lobby, the
 * gallery and the title banner. It activates the root last. Go, Add, Images, Art and Panel are the
 * helpers each part is built from: each new object is named and parented when created, and its
 * component or sprite is returned for wiring.
 */
using System.Linq;
using CynoTo;
using CynoTo.Dialogues;
using CynoTo.Gallery;
using CynoTo.Lobby;
using DG.Tweening;
using Spine;
using Spine.Unity;
using TORRINOR;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The scene that Unity would load, built in code and wired as the inspector would wire it. Placeholder art
    /// only: every sprite, sound and texture is a blank asset named by its path. Built inactive, then activated.
    /// </summary>
    public static class Scene
    {
        public static GameObject Build(params string[] newsUrls)
        {
            Host.Clear();
            var root = new GameObject("Scene");
            // Under an inactive root, as in Unity, no Awake or OnEnable runs yet, so ConfigManager
            // cannot load tables and no manager sets Instance until every field below is assigned
            // and the root is activated at the end.
            root.SetActive(false);
            var scene = root.transform;
            // Templates under this inactive holder stay inactive in the hierarchy; DialogueManager
            // and MovieController copy them with Instantiate under active parents.
            var prefabs = Go("Prefabs", scene, false).transform;

            var game = Add<GameManager>("GameManager", scene);
            game.soundManager = game.gameObject.AddComponent<SoundManager>();
            game.soundManager.audioSource = game.gameObject.AddComponent<AudioSource>();
            game.uiManager = game.gameObject.AddComponent<UIManager>();
            var dialogues = game.dialogueManager = game.gameObject.AddComponent<DialogueManager>();
            // Starts hidden; DialogueManager.StartDialogue shows it and hides it again after the
            // last row.
            dialogues.panel = Go("DialoguePanel", scene, false);
            dialogues.portraitRoot = Go("PortraitRoot", dialogues.panel.transform).transform;
            dialogues.speakerTxt = Add<Text>("Speaker", dialogues.panel.transform);
            dialogues.contentTxt = Add<Text>("Content", dialogues.panel.transform);
            dialogues.portraitPrefab = Add<DialoguePortrait>("DialoguePortrait", prefabs);
            dialogues.portraitPrefab.gameObject.AddComponent<Animator>();
            Add<Image>("Frame", dialogues.portraitPrefab.transform);
            // Dialogue rows may only name these skins and animations: Skeleton.SetSkin and
            // AnimationState.SetAnimation throw ArgumentException for any other name.
            Add<SkeletonGraphic>("Spine", dialogues.portraitPrefab.transform).skeletonData =
                new SkeletonData(new[] { "default", "normal", "smile" }, new Spine.Animation("talk", 1), new Spine.Animation("nod", 0.5f));

            // GetMovie matches on the object name, so M1 and M2 are the names movie lookups must
            // use.
            Add<ConfigManager>("Config", scene).movies = new[] { Movie("M1", prefabs), Movie("M2", prefabs) };

            var lobby = Add<LobbyManager>("Lobby", scene);
            lobby.girlSelectorManager = lobby.gameObject.AddComponent<GirlSelectorManager>();
            // Array order gives girl IDs 1, 2, 3, which GirlSelectorManager.UpdateSkins relies on
            // when it reads the save for index i as girl i + 1.
            lobby.girlSelectorManager.portraits = Enumerable.Range(1, 3).Select(i => Portrait("LobbyPortrait" + i, lobby.transform, i)).ToArray();
            game.uiManager.galleryButtonDot = Go("GalleryButtonDot", Go("GalleryButton", lobby.transform).transform);

            BuildGallery(Add<GalleryManager>("Gallery", scene));
            BuildBanner(Add<AdBanner>("Banner", Go("TitleScreen", scene).transform), newsUrls);

            root.SetActive(true);
            return root;
        }

        static void BuildGallery(GalleryManager gallery)
        {
            var g = gallery.transform;
            // The gallery, its skin effect, CG viewer and movie player all start inactive and
            // appear only when code enables them; MovieController.Init, for one, ends with
            // SetActive(true).
            gallery.gameObject.SetActive(false);
            gallery.anim = gallery.gameObject.AddComponent<Animator>();
            gallery.nameBgImg = Add<Image>("NameBg", g);
            gallery.nameTxt = Add<Text>("Name", gallery.nameBgImg.transform);
            gallery.portraits = Enumerable.Range(1, 3).Select(i => Portrait("Portrait" + i, g, i)).ToArray();
            // Four skin slots named Skin0 to Skin3, each with a Worn child; girls 1 and 3 have
            // four skins and girl 2 three.
            gallery.skinImgs = Images("Skin", 4, g);
            foreach (var img in gallery.skinImgs)
                Go("Worn", img.transform);
            gallery.skinLockedSpr = Art("ui/skin_locked");
            gallery.effect_changeSkin = Add<ParticleSystem>("SkinEffect", g);
            // Kept off so that each later enable plays it once.
            gallery.effect_changeSkin.gameObject.SetActive(false);
            gallery.tabBgImgs = Images("Tab", 2, g);
            // Each name Text is a child named after its tab, e.g. Tab0Name under Tab0.
            gallery.tabNameTxts = gallery.tabBgImgs.Select(img => Add<Text>(img.name + "Name", img.transform)).ToArray();
            gallery.panelTab = Go("PanelTab", g);
            gallery.panelSwitchTabImgs = new[] { Add<Image>("CGTab", gallery.panelTab.transform), Add<Image>("MovieTab", gallery.panelTab.transform) };
            gallery.movieDot = Go("MovieRedDot", gallery.panelTab.transform);
            gallery.cgPanelSwitchTabSprs = new[] { Art("ui/tab_cg_off"), Art("ui/tab_cg_on") };
            gallery.moviePanelSwitchTabSprs = new[] { Art("ui/tab_movie_off"), Art("ui/tab_movie_on") };
            gallery.dlcRquired = Go("DLCRequired", g);

            // Panel fills four gallery fields at once through out parameters.
            gallery.cgPanel = Panel("CG", g, out gallery.cg_thumbnails, out gallery.cg_prePageBtn, out gallery.cg_nextPageBtn, out gallery.cg_pointImgs);
            gallery.cg_thumbnaiLockedSpr = Art("ui/thumb_locked");
            gallery.cg_pointSprs = new[] { Art("ui/dot_current"), Art("ui/dot") };
            gallery.moviePanel = Panel("Movie", g, out gallery.movie_thumbnails, out gallery.movie_prePageBtn, out gallery.movie_nextPageBtn, out gallery.movie_pointImgs);
            gallery.movie_thumbnaiLockedSpr = Art("ui/thumb_locked");
            // Both panels share one array instance, so changing an element through either field
            // changes the other.
            gallery.movie_pointSprs = gallery.cg_pointSprs;

            var cg = gallery.cgControler = Add<CGController>("CGViewer", g);
            cg.gameObject.SetActive(false);
            cg.img = Add<Image>("CGImage", cg.transform);
            cg.nextImg = Add<Image>("CGNextImage", cg.transform);
            cg.closeBtn = Add<DOTweenAnimation>("CGClose", cg.transform);
            // DORestartById restarts this only when passed FadeOut; any other id leaves it
            // unchanged.
            cg.closeBtn.id = "FadeOut";
            cg.tutorial = Go("CGTutorial", cg.transform);

            var movie = gallery.movieControler = Add<MovieController>("MoviePlayer", g);
            movie.gameObject.SetActive(false);
            movie.stage = Go("Stage", movie.transform).transform;
            // Three icon slots for two skins per movie, so MovieController.Init hides the third
            // slot.
            movie.skinImgs = Images("MovieSkin", 3, movie.transform);
            movie.audioSource = movie.gameObject.AddComponent<AudioSource>();
        }

        static void BuildBanner(AdBanner banner, string[] newsUrls)
        {
            var b = banner.transform;
            banner.urls = newsUrls;
            banner.loadingCaptionTexture = Resources.Load<Texture>("ui/caption_loading");
            banner.failCaptionTexture = Resources.Load<Texture>("ui/caption_fail");
            // Linear from (0,0) to (1,1), so Evaluate(0.5) gives 0.5.
            banner.commonCurve = AnimationCurve.Linear(0, 0, 1, 1);
            banner.mainButton = Add<EventButton>("Caption", b);
            banner.mainImage = Add<RawImage>("MainImage", b);
            banner.transitImage = Add<RawImage>("TransitImage", b);
            // Main and transit images share one 400 by 200 rect, set in a chained assignment.
            banner.mainImage.transform.rect = banner.transitImage.transform.rect = new Rect(0, 0, 400, 200);
            banner.previousButton = Add<EventButton>("Previous", b);
            banner.nextButton = Add<EventButton>("Next", b);
            banner.previousButton.gameObject.AddComponent<Image>();
            banner.nextButton.gameObject.AddComponent<Image>();
            banner.titleShowPoint = Go("TitleShowPoint", b).transform;
            banner.titleShowPoint.localPosition = new Vector3(0, -80);
            banner.titleHidePoint = Go("TitleHidePoint", b).transform;
            banner.titleHidePoint.localPosition = new Vector3(0, -140);
            banner.titleTsf = Go("BannerTitle", b).transform;
            // The title begins at the hide point, y -140; the show point is at y -80.
            banner.titleTsf.localPosition = banner.titleHidePoint.localPosition;
            Add<Text>("Text", banner.titleTsf);
        }

        // A movie prefab: a one-shot clip whose Spine event has audio, a looping clip, a one-shot finale, and a wind loop behind.
        static Movie Movie(string name, Transform prefabs)
        {
            // The name also builds asset paths: M1 gets thumbnail movie/M1_thumb and voices
            // voice/M1_start, voice/M1_loop and voice/M1_finale.
            var movie = Add<Movie>(name, prefabs);
            movie.thumbnail = Art("movie/" + name + "_thumb");
            movie.graphic = Add<SkeletonGraphic>("Spine", movie.transform);
            // Only start carries an event, splash at 1 second; MovieController's handler finds the
            // Movie.Audio entry by the event name, so it plays sfx/splash when track time passes
            // 1.
            movie.graphic.skeletonData = new SkeletonData(new[] { "default", "day", "night" },
                new Spine.Animation("start", 2, new Spine.Event(1, new EventData("splash"))), new Spine.Animation("loop", 3),
                new Spine.Animation("finale", 2), new Spine.Animation("wind", 4));
            // Movie.skins lists day and night only, leaving the skeleton's default skin out.
            movie.skins = new[] { "day", "night" }.Select(s => new Movie.Skin { name = s, icon = Art("movie/skin_" + s) }).ToArray();
            movie.clips = new[] { "start", "loop", "finale" }.Select(c => new Movie.Clip
            {
                name = c,
                isLoop = c == "loop",
                linesSound = Resources.Load<AudioClip>("voice/" + name + "_" + c)
            }).ToArray();
            movie.audios = new[] { new Movie.Audio { name = "splash", clip = Resources.Load<AudioClip>("sfx/splash") } };
            movie.environmentLoopClips = new[] { "wind" };
            return movie;
        }

        // A girl's portrait: Reset reads the skins from the skeleton data, as when the component is added in the Editor.
        static Gallery_Portrait Portrait(string name, Transform parent, int girlID)
        {
            var graphic = Add<SkeletonGraphic>(name, parent);
            // Take(3) for girl 2 drops party, so girl 2 has default, casual and swim; the others
            // have all four.
            graphic.skeletonData = new SkeletonData(new[] { "default", "casual", "swim", "party" }.Take(girlID == 2 ? 3 : 4).ToArray(),
                new Spine.Animation("wave", 1), new Spine.Animation("laugh", 1.5f));
            var portrait = graphic.gameObject.AddComponent<Gallery_Portrait>();
            // Skins are read straight after AddComponent, so the graphic and its skeletonData must
            // be in place first; icons load from icon/girl<ID>_<skin>, e.g. icon/girl2_swim.
            for (int i = 0; i < portrait.skins.Length; i++)
                portrait.skins[i].iconSpr = Art("icon/girl" + girlID + "_" + portrait.skins[i].skinName);
            portrait.clips = new[] { "wave", "laugh" };
            return portrait;
        }

        static GameObject Panel(string prefix, Transform parent, out Image[] thumbnails, out GameObject prePageBtn, out GameObject nextPageBtn, out Image[] pointImgs)
        {
            var panel = Go(prefix + "Panel", parent);
            thumbnails = Images(prefix + "Thumb", 4, panel.transform);
            prePageBtn = Go(prefix + "PrevPage", panel.transform);
            nextPageBtn = Go(prefix + "NextPage", panel.transform);
            pointImgs = Images(prefix + "PageDot", 4, panel.transform);
            // Eight images in all, four thumbnails then four dots, each given a DOTweenAnimation.
            foreach (var img in thumbnails.Concat(pointImgs))
                img.gameObject.AddComponent<DOTweenAnimation>();
            return panel;
        }

        static Image[] Images(string prefix, int count, Transform parent) =>
            Enumerable.Range(0, count).Select(i => Add<Image>(prefix + i, parent)).ToArray();

        /// <summary>
        /// The Resources stub caches by type and path, so repeated paths such as ui/thumb_locked
        /// give the same Sprite.
        /// </summary>
        static Sprite Art(string path) => Resources.Load<Sprite>(path);

        static T Add<T>(string name, Transform parent) where T : Component => Go(name, parent).AddComponent<T>();

        static GameObject Go(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            // Runs after SetParent; an object made under an inactive parent stays inactive in the
            // hierarchy even with active true.
            go.SetActive(active);
            return go;
        }
    }
}

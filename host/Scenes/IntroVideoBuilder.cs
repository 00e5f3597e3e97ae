using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace SpaceCraft.Host
{
    // The landing video played once per save when the player first joins (IntroVideoPlayer): its player and clips, the
    // video's screen, the black background that fades out, the render camera with a view a planet, the HUD it fades in,
    // and the skip action. Its root is destroyed once played, or at once for a save that played it. Beside it, the early
    // access popup (CanvasEarlyAccess) that slides in to ask for feedback.
    public static class IntroVideoBuilder
    {
        public static void Build(GameObject ui, GameObject hud, GameAssets assets)
        {
            GameObject root = Ui.Canvas("IntroVideo", ui);
            GameObject videoObject = Ui.Node("IntroVideoPlayer", root);
            IntroVideoPlayer intro = videoObject.AddComponent<IntroVideoPlayer>();
            Serialized.Set(intro, "_intro4K", Clip("Intro4K"));
            Serialized.Set(intro, "_intro1080p", Clip("Intro1080p"));
            Serialized.Set(intro, "_player", videoObject.AddComponent<VideoPlayer>());
            // The video's picture; its text stands for what it shows.
            Serialized.Set(intro, "_videoTexture", Ui.Text("VideoTexture", root, "(the landing video)").gameObject);
            GameObject background = Ui.Node("Background", root, false);
            Serialized.Set(intro, "_background", Ui.Image("Black", background));
            Serialized.Set(intro, "_hud", hud.AddComponent<CanvasGroup>());
            Serialized.Set(intro, "_inputMap", assets.Controls.Asset);
            Serialized.Set(intro, "_skipInput", assets.Controls.Reference("SkipIntro"));
            GameObject renderCamera = new GameObject("IntroRenderCamera");
            renderCamera.transform.SetParent(root.transform, false);
            renderCamera.AddComponent<Camera>().enabled = false;
            renderCamera.SetActive(false);
            new GameObject(assets.Planet.id).transform.SetParent(renderCamera.transform, false);
            new GameObject(assets.DlcPlanet.id).transform.SetParent(renderCamera.transform, false);
            Serialized.Set(intro, "_renderCamera", renderCamera.GetComponent<Camera>());
            Serialized.Set(intro, "_loadingCanvas", Ui.Text("IntroLoading", root, "Landing...").gameObject);

            GameObject popup = Ui.Text("FeedbackPopup", ui, "Early access: tell us what you think (pause menu, Feedback)").gameObject;
            AnimatedPopup animated = popup.AddComponent<AnimatedPopup>();
            animated.targetPosition = new Vector2(0, 100);
            animated.animationSpeed = 400;
            animated.stayTime = 5;
            ui.AddComponent<CanvasEarlyAccess>().feedbackPopup = animated;
        }

        // A clip of the landing video: two seconds long.
        private static VideoClip Clip(string name)
        {
            VideoClip clip = new VideoClip();
            clip.name = name;
            clip.length = 2;
            return clip;
        }
    }
}

/*
 * Plays a CRI Mana movie as a cut-in once the sibling CutinAnimation starts. Start watches
 * CutinAnimation.IsPlay every frame and, on its first true value, runs VideoStart. VideoStart
 * starts the movie, waits for the Playing status and sizes the target image to a fixed width. It
 * then waits for PlayEnd and calls AnimationEnd, which destroys the cut-in object.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Revolve.Scripts.Battle.View
{
    [RequireComponent(typeof(CriManaMovieControllerForUI))]
    [RequireComponent(typeof(CutinAnimation))]
    [RequireComponent(typeof(Image))]
    public class CutinMovie : MonoBehaviour
    {
        private CutinAnimation _cutinAnimationComp;
        public CutinAnimation CutinAnimationComp
        {
            get
            {
                return (_cutinAnimationComp) ? _cutinAnimationComp : (_cutinAnimationComp = GetComponent<CutinAnimation>());
            }
        }
        private Image _cutinImage;
        public Image CutinImage
        {
            get
            {
                return (_cutinImage) ? _cutinImage : (_cutinImage = GetComponent<Image>());
            }
        }

        private CriManaMovieControllerForUI _videoPlayer;
        public CriManaMovieControllerForUI VideoPlayer
        {
            get
            {
                return (_videoPlayer) ? _videoPlayer : (_videoPlayer = GetComponent<CriManaMovieControllerForUI>());
            }
        }

        // Use this for initialization
        void Start()
        {
            // ObserveEveryValueChanged checks the flag once per frame. Take(1) ensures the movie
            // is started only on the first time IsPlay becomes true.
            this.ObserveEveryValueChanged(_ => CutinAnimationComp.IsPlay)
                .Where(x => x)
                .Take(1)
                .Subscribe(_ => StartCoroutine(VideoStart()));
        }

        System.Collections.IEnumerator VideoStart()
        {   
            // ムービーの再生開始
            VideoPlayer.Play();

            // ムービーのプレイヤーから動画再生準備中フラグを取得する
            while (VideoPlayer.player.status != CriMana.Player.Status.Playing) { yield return 0; }
            // ムービーのサイズ取得
            var info = VideoPlayer.player.movieInfo;
            // ムービーの横幅が640になるように調整
            var scale = 640f / info.width;
            // The movie keeps its aspect ratio at a width of 640. For example, a 1280×720 movie
            // gives scale 0.5 and a size of 640×360, and a 320×240 movie gives scale 2 and
            // 640×480.
            VideoPlayer.target.rectTransform.sizeDelta = new Vector2(info.width * scale, info.height * scale);
            yield return 0;

            // ムービーのプレイヤーからムービーの再生終了フラグを取得する
            while (VideoPlayer.player.status != CriMana.Player.Status.PlayEnd) { yield return 0; }
            // 処理終了
            CutinAnimationComp.AnimationEnd();
            yield return 0;
        }

        void Update()
        {

        }

    }
}

/*
 * Downloads a pack banner from the resource URL and delivers it as a sprite through an observable.
 * The coroutine runs only when the observable is subscribed, and each subscription starts its own
 * download.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections;

namespace Revolve.Utility.Resource
{
    class ResourceTextureHelper
    {
        private const int PackBannerWidth = 512;
        private const int PackBannerHight = 256;

        /// <summary>
        /// 外部リソースから画像を読み込む
        /// </summary>
        /// <param name="imageName"></param>
        /// <returns></returns>
        public static IObservable<Sprite> LoadPackTextureFromS3(string imageName)
        {
            // The image name is appended to the base URL as is, with no escaping.
            var url = DataContainer.InitializeDataContainer.Instance.urlResource + "banner/pack/" + imageName;

            return Observable.FromCoroutine<Sprite>((observer) => LoadTexture(url, observer));

            
        }

        private static IEnumerator LoadTexture(string url, IObserver<Sprite> observer)
        {
            Texture2D tex;
            // The texture starts at 512×256 DXT1, and the sprite rect below is fixed at that size
            // from the bottom-left corner, so Sprite.Create needs the loaded image to be at least
            // 512×256.
            tex = new Texture2D(PackBannerWidth, PackBannerHight, TextureFormat.DXT1, false);
            WWW www = new WWW(url);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                // On a download error the observer gets OnError and no sprite.
                observer.OnError(new Exception(www.error));
                yield break;
            }
            www.LoadImageIntoTexture(tex);

            var sprite = Sprite.Create(tex, new Rect(0, 0, PackBannerWidth, PackBannerHight), Vector2.zero);

            // Sprite をエミットし，OnCompleted 
            observer.OnNext(sprite);
            observer.OnCompleted();
        }

    }
}

/*
 * Plays a particle effect on a card whenever the battle UI publishes an "Effect" process step, and
 * then lets the UI sequence continue. Start subscribes to UIController's process stream, and each
 * matching message starts a Setup coroutine. Setup reads the card key, prefab name, optional move
 * target and auto-release flag from the message. It loads the prefab asynchronously, parents an
 * instance under the card and, when auto-release is set, waits until that instance is gone. Finish
 * sends the continue signal on both exits of Setup, including the early exit when the card or
 * prefab is missing.
 */
using UnityEngine;
using System.Collections;

using Core.Command;
using Core.Command.Communication;
using Core.Data;
using Core.Utility;

using UniRx;
using Revolve.Utility.MonoBehaviour;
using Revolve.Scripts.Battle;
using SPFX;
using Assets.Revolve.Scripts.Utility.Assets;

namespace Assets.Controller
{
    public class UIEffectController : UnityEngine.MonoBehaviour
    {
        void Start()
        {
            var UIController = Assets.Revolve.Scripts.Battle.View.UIController.Instance;
            // TakeUntilDestroy ends the subscription when this object is destroyed. Each "Effect"
            // message starts its own coroutine, so several effects can be in progress at once.
            UIController
                .PlayProcessAsObservable
                .Where(x => x.Key == "Effect")
                .TakeUntilDestroy(gameObject)
                .Subscribe(x => { StartCoroutine(Setup(x.Jco)); });
        }

        IEnumerator Setup(JSONCommunicateObject jco)
        {
            // カードオブジェクト取得            	
            string objctKey = jco.GetValue("ObjctKey");
            // プレハブ名
            var prefabName = jco.GetValue("PrefabName");
            // エフェクト移動先
            var moveTo = jco.GetValue("MoveTo");
            // Spark終了後自動にDestroyするか
            bool autoRelease = jco.GetValueToBoolean("AutoRelease");

            var obj = global::Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ObjectController>.Instance
                .GetCardObject(
                    Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(objctKey));

            // SPFXプレハブのロードリソースチェック
            GameObject prefabObj = null;
            // The callback stores the loaded asset in prefabObj, and yielding on the coroutine
            // suspends Setup until the load has finished, so the null check below sees the final
            // result.
            yield return this.ResourcesAsyncLoadAsObservable<GameObject>(prefabName, null).StartAsCoroutine(
                (result) => { prefabObj = result; });

            // 失敗処理
            if ((obj == null) || (prefabObj == null))
            {
                this.Finish(); // Continue処理
                yield break;
            }

            // SPFX用のインスタンス生成
            var spfxObj = UnityEngine.Object.Instantiate(prefabObj);
            // Cardの子に追加
            spfxObj.transform.SetParent(obj.transform, false);
            // 自身の位置を中央にセット
            spfxObj.transform.localPosition = Vector3.zero;

            var spfxInst = spfxObj.GetComponent<SPFXInstance>();

            // MoveToが存在する場合
            if (!string.IsNullOrEmpty(moveTo))
            {
                // エフェクトの移動先、カード移動先取得
                var moveToObj = global::Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ObjectController>.Instance
                    .GetCardObject(
                        Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(moveTo));
                // A MoveTo key that resolves to no card object leaves the target unset.
                if (moveToObj != null)
                {
                    spfxInst.TargetTransform = moveToObj.transform;
                }
            }

            if (autoRelease)
            {
                spfxInst.IsAutoRelease = true;
                spfxInst.IsLoop = false;

                // Polls once per frame. Unity's overloaded null check turns true once auto-release
                // has destroyed the instance, so the continue signal waits for the whole effect.
                // Without auto-release, Finish runs right after spawning.
                while (spfxObj != null)
                {
                    yield return 0;
                }
            }

            this.Finish(); // Continue処理
        }

        void Finish()
        {
            Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
        }
    }
}

/*
 * Pulses a sprite by duplicating the first child graphic and repeatedly scaling and tinting the
 * copy from its initial to its end values. Init must run first to build the copy, then Play starts
 * the Update loop, and OnDestroy reports completion through the callback.
 */
using UnityEngine;

namespace Utage
{
    // パルスの再生クラス
    internal class AdvPulsePlayer : MonoBehaviour
    {
        const string suffix = "_Pulse";

        GameObject copyGraphicObj;
        SpriteRenderer copySprite;
        Vector3 initScale;
        Vector3 endScale;
        Color initColor;
        Color endColor;

        float timeSpan;
        float playTime;
        bool isWait;
        bool isStart;
        float workTime;

        System.Action<AdvPulsePlayer> callbackComplete;

        public void Init(AdvEffectDataPulse data, System.Action<AdvPulsePlayer> callbackComplete)
        {
            this.initScale = data.initScale;
            this.endScale = data.endScale;
            this.initColor = data.initColor;
            this.endColor = data.endColor;
            this.timeSpan = data.timeSpan;
            this.playTime = data.playTime;
            this.isWait = data.isWait;
            this.callbackComplete = callbackComplete;

            //元にしている画像
            GameObject target = transform.GetChild(0).gameObject;

            //複製
            copyGraphicObj = GameObject.Instantiate(target);
            copyGraphicObj.name = target.name + suffix;
            copyGraphicObj.transform.SetParent(this.transform);
            copyGraphicObj.transform.localPosition = Vector3.zero;
            copyGraphicObj.GetComponent<AssetFileReference>().Init(target.GetComponent<AssetFileReference>().File);
            //コピーしたオブジェクトの初期状態を設定する
            copySprite = copyGraphicObj.GetComponent<SpriteRenderer>();

            copyGraphicObj.transform.localScale = initScale;
            copySprite.color = initColor;


            //複製したオブジェクトをちゃんとソートする
            Node2D ownerNode = target.GetComponent<Node2D>();
            // Only endScale.z sets the sort offset: an owner order of 10 and an endScale.z of 2
            // give the copy order 8.
            int order = ownerNode.LocalOrderInLayer - (int)this.endScale.z;
            
            Node2D copyNode = copyGraphicObj.GetComponent<Node2D>();
            copyNode.SetLocalSort(copyNode.LocalSortingLayer, order);

        }

        public void Play()
        {
			if (isWait)
			{
				// With isWait, the copy and this component are destroyed after playTime seconds,
				// which fires OnDestroy and the callback; otherwise the pulse loops until
				// something else destroys it.
				GameObject.Destroy(copyGraphicObj, playTime);
				GameObject.Destroy(this, playTime);
			}
			isStart = true;
        }

        void Update()
        {
            if (!isStart) return;
            workTime += Time.deltaTime;
            // t is taken before the reset, so timeSpan 0.5 and workTime 0.52 give t 1.04, which
            // Lerp clamps to the end state before the next cycle restarts from zero.
            float t = workTime / timeSpan;
            if (workTime >= timeSpan)
            {
                workTime = 0f;
            }
			copyGraphicObj.transform.localScale = Vector3.Lerp(initScale, endScale, t);
			copySprite.color = Color.Lerp(initColor, endColor, t);
		}

        void OnDestroy()
        {
            if (callbackComplete != null)
            {
                callbackComplete(this);
            }
            callbackComplete = null;
        }
    }
}

/*
 * Runs the tutorial step where the player must tap one of a set of board zones. A
 * "SelectFieldZone" event carries a comma-separated Position list and an Effect name; SelectZone
 * checks every anima, gimmick and grave slot on both sides against the list, clearing effects and
 * clicks on unlisted ones and collecting the listed ones. Each listed zone then gets the target
 * effect and a tap effect in turn. The first click on any of them fires the tap effects, enables
 * the tap guard, calls SendContinue and clears the chosen zones.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Core.Command.Communication;
using Revolve.Utility.MonoBehaviour;
using SPFX;
using UniRx;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialUISelectFeieldZone : MonoBehaviour {
    
    [SerializeField]
    private FieldHandsController mineFieldHandsController;

    private void Start() {
        // フィールドゾーン選択
        BattleTutorial.Instance.ProcessAsObservable.Where(x => x.Key == "SelectFieldZone").Select(x => x.Jco)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
        {
            StartCoroutine(SelectZone(x));
        });
    }

    /// <summary>
    /// Entries must match exactly, such as "&lt;mine tag&gt;/Anima/2" or "&lt;op tag&gt;/Grave",
    /// with the tag formatted from the ControllerType; Split does not trim, so a space after a
    /// comma breaks the match.
    /// </summary>
    private IEnumerator SelectZone(JSONCommunicateObject jco) {
        var position = jco.GetValue("Position").Split(',').ToList();
        // An Effect value that is not a TergetEffectType name makes Enum.Parse throw before
        // anything on the board changes.
        ObjectController.TergetEffectType effectType = (ObjectController.TergetEffectType)System.Enum.Parse(typeof(ObjectController.TergetEffectType), jco.GetValue("Effect"));

        GameEngine.ControllerType mineTag = GameEngine.Instance.GetControllerType("Mine");
        GameEngine.ControllerType opTag = GameEngine.Instance.GetControllerType("Op");


        var tergetObservable = new List<IObservable<Unit>>();
        var tergetObjects = new List<ObjectControllerBase>();

        BattleTutorial.Instance.SetPlaneCollision(false);

        // マテリアルが入った場所のみタップ可能にする
        // // 自分のアニマ
        ObjectController.Instance.mineAnimaObjectControllers.ForEach(x => {
            if (!position.Exists(y => y == string.Format("{0}/Anima/{1}", mineTag, x.Index)))
            {
                x.AllEffectRemove();
                x.CancelClick();
            }
            else {
                // ターゲット指定位置
                x.AllEffectRemove();                
                tergetObservable.Add(x.SelectClickAsObservable);
                tergetObjects.Add(x);
            }
        });
        // // 自分のギミック
        for (var i = 0; i < ObjectController.Instance._mineGimmickObjectControllers.Count; i++)
        {
            var x = ObjectController.Instance._mineGimmickObjectControllers[i];
            // The lambda captures the loop variable i, but Exists runs it at once, so each check
            // sees the current index.
            if (!position.Exists(y => y == string.Format("{0}/Gimmick/{1}", mineTag, i)))
            {
                x.AllEffectRemove();
                x.CancelClick();
            }
            else
            {
                // ターゲット指定位置
                x.AllEffectRemove();                
                tergetObservable.Add(x.SelectClickAsObservable);
                tergetObjects.Add(x);
            }
        }
        // // 自分の墓地
        if (!position.Exists(y => y == string.Format("{0}/Grave", mineTag)))
        {
            var material = ObjectController.Instance._mineMaterialCardController;
            material.AllEffectRemove();
            material.CancelClick();
        }
        else {
            // ターゲット指定位置
            var material = ObjectController.Instance._mineMaterialCardController;
            material.AllEffectRemove();            
            tergetObjects.Add(material);
            tergetObservable.Add(ObjectController.Instance._mineMaterialCardController.SelectClickAsObservable);
        }

        // // 相手のアニマ
        ObjectController.Instance.opAnimaObjectControllers.ForEach(x => {
            if (!position.Exists(y => y == string.Format("{0}/Anima/{1}", opTag, x.Index)))
            {
                x.AllEffectRemove();
                x.CancelClick();
            }
            else
            {
                // ターゲット指定位置
                x.AllEffectRemove();                
                tergetObservable.Add(x.SelectClickAsObservable);
                tergetObjects.Add(x);
            }
        });
        // // 相手のギミック
        for (var i = 0; i < ObjectController.Instance._opGimmickObjectControllers.Count; i++)
        {
            var x = ObjectController.Instance._opGimmickObjectControllers[i];
            if (!position.Exists(y => y == string.Format("{0}/Gimmick/{1}", opTag, i)))
            {
                x.AllEffectRemove();
                x.CancelClick();
            }
            else
            {
                // ターゲット指定位置
                x.AllEffectRemove();                
                tergetObservable.Add(x.SelectClickAsObservable);
                tergetObjects.Add(x);
            }
        }
        // // 相手の墓地
        if (!position.Exists(y => y == string.Format("{0}/Grave", opTag)))
        {
            var material = ObjectController.Instance._opMaterialCardController;
            material.AllEffectRemove();
            material.CancelClick();
        }
        else
        {
            // ターゲット指定位置
            var material = ObjectController.Instance._opMaterialCardController;
            material.AllEffectRemove();            
            tergetObjects.Add(material);
            tergetObservable.Add(ObjectController.Instance._opMaterialCardController.SelectClickAsObservable);
        }

        // Each GetTapEffect is yielded on, so tap effects appear one zone at a time and the click
        // subscription below starts only after every listed zone has one.
        var effectLists = new List<SPFXInstance>();
        foreach (var objectControllerBase in tergetObjects)
        {
            objectControllerBase.AllEffectRemove();
            ObjectController.Instance.SetEffectState(objectControllerBase, effectType, true);
            yield return StartCoroutine(BattleTutorial.Instance.GetTapEffect(objectControllerBase,(tapObject)=>{effectLists.Add(tapObject);}));
        }

        // Amb follows only whichever listed zone emits first, and Take(1) ends after that one
        // click; this subscription has no destroy binding.
        Observable.Amb(tergetObservable.ToArray()).Take(1).Subscribe(_ => {
            foreach(SPFXInstance tapObject in effectLists) {
                tapObject.KickTrigger(1);
            }
            BattleTutorial.Instance.TapGuardObject.SetActive(true);
            BattleTutorial.Instance.SendContinue();
            // Clearing the chosen zones here leaves every zone, listed or not, without effects and
            // with clicks cancelled.
            foreach (var objectControllerBase in tergetObjects)
            {
                objectControllerBase.AllEffectRemove();
                objectControllerBase.CancelClick();
            }
        });
    }
}

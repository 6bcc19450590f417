/*
 * Shows the player's battle rank icon with a short reveal. Awake hides both images and looks up
 * the rank model. With no model it deactivates the object; otherwise it loads the sprite for that
 * rank and starts PlayAnimation once the sprite arrives. The animation fills the icon and fades in
 * the shadow together over MoveSeconds.
 */
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランクアイコン制御
/// </summary>
public class RankingIconController : MonoBehaviour {

    [SerializeField] private Image IconImage;

    [SerializeField] private Image IconShadow;

    [SerializeField] private AlphaController AlphaShadow;

    private float WaitSeconds;

    private float MoveSeconds = 0.2f;


    private void Awake() {
        AlphaShadow.SetAlpha(0f);
        IconImage.fillAmount = 0f;

        IconImage.enabled = false;
        IconShadow.enabled = false;

        var model = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Multi.GetMasterBattleRankModel(string.Empty);
        if (model != null) {
            StartCoroutine(
                AssetBundleHelper.LoadRankImage(model.ModelData.Rank.ToString(),
                    (Sprite sprite) => {
                        IconImage.sprite = sprite;
                        IconShadow.sprite = sprite;
                        IconImage.enabled = true;
                        IconShadow.enabled = true;

                        StartCoroutine(PlayAnimation());
                    }
                )
            );
        } else {
            gameObject.SetActive(false);
        }
    }

    IEnumerator PlayAnimation() {
        yield return new WaitForSeconds(WaitSeconds);

        var time = 0f;
        while (time < MoveSeconds) {
            var t = time / MoveSeconds;
            // The shadow alpha peaks at half of t while the fill follows t. For example, at time
            // 0.1 s, t is 0.5, the alpha is 0.25 and the icon is half filled.
            AlphaShadow.SetAlpha(t * 0.5f);
            IconImage.fillAmount = t;
            time += Time.deltaTime;
            yield return null;
        }

        // The last frame inside the loop has t below 1, so the fill is set to exactly 1 here. The
        // shadow alpha is cleared back to 0.
        AlphaShadow.SetAlpha(0f);
        IconImage.fillAmount = 1f;
    }

}

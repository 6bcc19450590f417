/*
 * Each time the object is enabled, it waits WaitSeconds while hidden, then slides down MoveHeight
 * units into its resting position over MoveSeconds while fading in. Fading goes through an
 * AlphaController, and IsFinish turns true only after the final position and full alpha are set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class PopDownController : MonoBehaviour
{
    public bool IsFinish { get; private set; }

    [SerializeField]
    private float MoveHeight = 20f;
    [SerializeField]
    private float MoveSeconds = 0.4f;

    [SerializeField]
    private float WaitSeconds;
    private AlphaController AlphaComponent;
    private Vector3 StartPosition;
    private RectTransform Rect;

    private void OnEnable()
    {
        IsFinish = false;

        // Reuses an existing AlphaController or adds one, then hides the object at once so it
        // stays invisible during the wait.
        AlphaComponent = gameObject.GetComponent<AlphaController>() ? gameObject.GetComponent<AlphaController>() : gameObject.AddComponent<AlphaController>();
        AlphaComponent.SetAlpha(0f);

        StartCoroutine(PlayAnimation());
    }

    private IEnumerator PlayAnimation()
    {
        //待機時間
        var wait = 0f;
        // The <= test means at least one frame passes at alpha 0 even when WaitSeconds is 0.
        while (wait <= WaitSeconds)
        {
            AlphaComponent.SetAlpha(0f);
            wait += Time.deltaTime;
            yield return null;
        }

        Rect = GetComponent<RectTransform>();
        // The resting position is read after the wait, so the slide ends wherever the object sits
        // at that moment.
        StartPosition = Rect.localPosition;

        float time = 0;
        while (time < MoveSeconds)
        {
            // With MoveHeight 20 and MoveSeconds 0.4, at time 0.1 the ratio is 0.25: the object
            // sits 15 units above its rest and its alpha is 0.25.
            float ratio = time / MoveSeconds;
            float height = (1f - ratio) * MoveHeight;

            AlphaComponent.SetAlpha(ratio);
            Rect.localPosition = StartPosition + new Vector3(0, height, 0);
            time += Time.deltaTime;
            yield return null;
        }

        Rect.localPosition = StartPosition;
        AlphaComponent.SetAlpha(1f);
        IsFinish = true;
    }
}

/*
 * Fades a mesh material's alpha whenever the camera position's move index changes. An index of -1
 * returns to the normal-camera alpha after a 0.5 s wait, and any other index fades at once to the
 * opposite alpha. Coroutines are started and stopped by name, so a new change stops any fade still
 * running.
 */
using Assets;
using Assets.Revolve.Scripts.Battle.View;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MeshAlphaChange : MonoBehaviour
{
    [SerializeField]
    private CameraPosition _cameraPosition;

    [SerializeField]
    private bool NormalCameraIsAlphaZero = false;

    private MeshRenderer _meshRenderer;

    public MeshRenderer meshRenderer
    {
        get
        {
            // Fetches the MeshRenderer once and caches it for later calls.
            return this._meshRenderer ? this._meshRenderer : (this._meshRenderer = this.GetComponent<MeshRenderer>());
        }
    }

    [SerializeField]
    private float TimeOut = 1f;

    [SerializeField]
    private string ColorName = "_Color";

    void Start()
    {
        // DistinctUntilChanged skips repeated values, so only a real index change restarts the
        // fade.
        _cameraPosition.MoveIndexReactiveProperty.DistinctUntilChanged().Subscribe((value) =>
        {
            StopCoroutine("changeAlpha");
            StopCoroutine("WaitRun");
            if (value == -1)
            {
                // NormalCameraIsAlphaZero flips both targets: the normal camera gets 0 and the
                // others get 1, instead of 1 and 0.
                StartCoroutine("WaitRun", NormalCameraIsAlphaZero ? 0f : 1f);
            }
            else
            {
                StartCoroutine("changeAlpha", NormalCameraIsAlphaZero ? 1f : 0f);
            }
        });
    }

    private IEnumerator WaitRun(float value)
    {
        yield return new WaitForSeconds(0.5f);
        // Stops any fade started during the wait so that only the delayed fade runs.
        StopCoroutine("changeAlpha");
        StartCoroutine("changeAlpha", value);
    }

    private IEnumerator changeAlpha(float toAlpha)
    {
        // Reading Renderer.material gives this renderer its own material instance, so the fade
        // does not touch other objects that share the asset.
        var material = meshRenderer.material;
        var color = material.GetColor(ColorName);
        var time = 0f;
        var startColor = color.a;
        // Total change spread over TimeOut, for example from 1 to 0 over 1 s puts alpha at 0.5
        // when half the time has passed.
        var wa = toAlpha - startColor;
        yield return 0;
        while (time < TimeOut)
        {
            // Clamping keeps the final frame from overshooting, so the loop ends exactly at
            // TimeOut.
            time = Mathf.Clamp(time + Time.deltaTime, 0f, TimeOut);
            color.a = startColor + (wa * (time / TimeOut));
            material.SetColor(ColorName, color);
            yield return 0;
        }
        // Sets the exact target alpha after the loop, including when TimeOut is zero or less and
        // the loop never runs.
        color.a = toAlpha;
        material.SetColor(ColorName, color);
        yield return 0;
    }
}

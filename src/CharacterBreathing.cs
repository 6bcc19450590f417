/*
 * Pulses an object's scale between its starting scale and ToScale, with nowTime running up to
 * TimeOut and back down.
 */
using UnityEngine;

public class CharacterBreathing : MonoBehaviour
{
    private bool isRebirth;
    private float nowTime;
    [SerializeField] private Vector3 ToScale = Vector3.one;
    [SerializeField] private float TimeOut = 1.0f;
    private Vector3 defaultScale;
    private Vector3 updateScale;

	void Start()
    {
        defaultScale = transform.localScale;
        updateScale = ToScale - defaultScale;
        // A random start phase puts copies out of step with each other.
        nowTime = Random.Range(0.0f, TimeOut);
        SetScale();
	}
    void Update()
    {
        nowTime += isRebirth ? -Time.deltaTime : Time.deltaTime;
        SetScale();
        // At either end, nowTime is clamped and its direction is reversed.
        if(nowTime < 0.0f)
        {
            nowTime = 0.0f;
            isRebirth = false;
        }
        if(nowTime > TimeOut)
        {
            nowTime = TimeOut;
            isRebirth = true;
        }
    }

    private void SetScale()
    {
        // para runs from 0 to 1; for example, a start scale of 1, ToScale of 1.2 and para of 0.5
        // give 1.1.
        var para = nowTime / TimeOut; 
        transform.localScale = defaultScale + updateScale * para;
    }
}

/*
 * Makes the Image on this object fade in a loop, its alpha falling from 1 toward minAlpha over
 * each animationTime seconds and then jumping back to 1, with red, green and blue kept.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class FadeAnimation : MonoBehaviour
{
    [SerializeField]
    private float animationTime = 1.5f;
    [SerializeField]
    private float minAlpha;

    private float workTime = 0;

    private Image image;

    void OnEnable()
    {
        this.image = this.GetComponent<Image>();
    }
    
    void Update()
    {
        this.workTime += Time.deltaTime;
        if (this.animationTime <= this.workTime)
        {
            this.workTime = 0;
        }
        // With animationTime 1.5 and workTime 0.75, rate is 0.5, so alpha sits halfway between 1
        // and minAlpha.
        var rate = this.workTime / this.animationTime;
        var a = Mathf.Lerp(1, minAlpha, rate);

        this.image.color = new Color(this.image.color.r, this.image.color.g, this.image.color.b, a);
    }
}

/*
 * Sets one alpha value on every Text and Image on this object and its children, keeping each
 * colour's RGB. Update rewrites the colours only when UIAlpha differs from the last value it
 * applied.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class AlphaController : MonoBehaviour
{
    [SerializeField]
    private float UIAlpha = 1;
    private float LastAlpha = 1;

    private void Awake()
    {
    }

    private void Update()
    {
        if (LastAlpha == UIAlpha) return;
        LastAlpha = UIAlpha;
        new List<Text>(GetComponentsInChildren<Text>()).ForEach(x =>
        {
            Color color = x.color;
            color.a = UIAlpha;
            x.color = color;
        });
        new List<Image>(GetComponentsInChildren<Image>()).ForEach(x =>
        {
            Color color = x.color;
            color.a = UIAlpha;
            x.color = color;
        });
    }

    public void SetAlpha(float alpha)
    {
        UIAlpha = alpha;
        // Setting LastAlpha to -1 makes the value differ from any alpha in 0 to 1, so the Update
        // call below reapplies it at once.
        LastAlpha = -1;
        Update();
    }
}

// Stand-in for the CRT image effect (a screen shader that draws scan-line noise): the effect's settings the game drives.
// Nothing is rendered; the values are only kept.
using UnityEngine;

public class CRT : MonoBehaviour
{
    public float NoiseX;
    public float RGBNoise;
    public float SinNoiseScale;
    public float SinNoiseWidth;
    public float SinNoiseOffset;
    public Vector2 Offset;
}

/*
 * Flickers the material's alpha every frame between MinAlpha and MaxAlpha using Perlin noise,
 * sampled along a random row chosen in Start so that several instances flicker out of step.
 */
using UnityEngine;

[System.Serializable]
public class TextureAlphaFlicker : MonoBehaviour
{
    public float MinAlpha;
    public float MaxAlpha=1;
    public float MagicNumber=65535;

    float f;
    float noise;

    Material m;

    public void Start()
    {
        f = Random.value * 65535;
        m = (gameObject.GetComponent(typeof(Renderer)) as Renderer).material;
    }

    public void Update()
    {
        noise = Mathf.PerlinNoise(f, Time.time * MagicNumber);
        float a = Mathf.Lerp(MinAlpha, MaxAlpha, noise);
        
        Color c = m.color;
        c.a = a;
        m.color = c;
    }
}

/*
 * Fills a texture with Perlin-noise brightness tinted by maxColor, a few rows per frame in a
 * coroutine, then saves it as a PNG in the data folder. Start must create the texture and sprite
 * before the coroutine writes pixels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerate : MonoBehaviour
{
    public SpriteRenderer sr;

    public Color maxColor;

    public int max_scale;

    public float perilScale;

    Texture2D t;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();

        // Only the bottom-left max_scale square is shown, so max_scale must not exceed 4096.
        t = new Texture2D(4096, 4096);
        t.filterMode = FilterMode.Point;

        sr.sprite = Sprite.Create(t, new Rect(0, 0, max_scale, max_scale), Vector2.zero);

        StartCoroutine(generate());
    }

    [Range(0.01f, 0.2f)]
    public float k_Pow;

    IEnumerator generate()
    {
        int yOff = 0;
        // Five rows of pixels are written per frame.
        int ticks = max_scale * 5;

        while (yOff < max_scale)
        {
            yield return new WaitForEndOfFrame();

            int _y = 0;
            for (int x = 0; x < ticks; x++)
            {
                // Column in the current row; with max_scale 100, x 150 is row 1, column 50.
                int _x = x - (max_scale * _y);

                float _v = Mathf.PerlinNoise((float)_x / max_scale * perilScale, ((float)_y + yOff) / max_scale * perilScale);

                // A small exponent pushes noise values toward 1, brightening the map.
                _v = Mathf.Pow(_v, k_Pow);

                t.SetPixel(_x, _y + yOff, new Color(maxColor.r * _v, maxColor.g * _v, maxColor.b * _v, 1));

                _y += _x >= max_scale - 1 ? 1 : 0;
            }

            yOff += _y;

            Debug.LogError((((float)yOff / max_scale) * 100) + "%");
        }

        // Apply copies the written pixels to the GPU texture that the sprite displays.
        t.Apply();

        System.IO.StreamWriter sw = new System.IO.StreamWriter(Application.dataPath + "\\MAP_GENERATED.png");
        sw.Close();

        System.IO.File.WriteAllBytes(Application.dataPath + "\\MAP_GENERATED.png", t.EncodeToPNG());
    }
}

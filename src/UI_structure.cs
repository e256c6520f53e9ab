/*
 * Defines BarElement, a bar built from three rectangles. The info rectangle jumps to a new width
 * at once, and the back rectangle lags behind, then eases to match. The bar fades in whenever the
 * value changes and fades out once the two widths agree.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class UI_structure
{

    [System.Serializable]
    public class BarElement
    {
        public RectTransform[] Bar = new RectTransform[3];
        //0 - main
        //1 - back
        //2 - info

        float maxValue;
        Image[] img = new Image[3];
        Color[] color = new Color[3];
        /// <summary>
        /// Seconds to wait after the last UpdateVal before the back rectangle starts catching up.
        /// </summary>
        private float timerBack = 1;
        public BarElement(RectTransform[] rt, MonoBehaviour m)
        {
            Bar[0] = rt[0];
            Bar[1] = rt[1];
            Bar[2] = rt[2];
            Initiate(m);
        }

        /// <summary>
        /// Caches each rectangle's Image and starting color and treats the main rectangle's current
        /// width as 100%. It then starts backUpdate on m, and each call starts one more loop.
        /// </summary>
        public void Initiate(MonoBehaviour m)
        {
            img = new Image[3];
            color = new Color[3];
            for (int i = 0; i < Bar.Length; i++)
            {
                img[i] = Bar[i].gameObject.GetComponent<Image>();
                color[i] = img[i].color;
            }

            maxValue = Bar[0].sizeDelta.x;

            m.StartCoroutine(backUpdate());
        }

        public void UpdateVal(float val)
        {
            timerBack = 1;
            // val is a percentage of maxValue. With maxValue 200, UpdateVal(40) sets the info
            // width to 80.
            Bar[2].sizeDelta = new Vector2(maxValue * (val / 100), Bar[2].sizeDelta.y);
            ShowTrue = true;

        }

        bool ShowTrue = false;
        IEnumerator backUpdate()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();

                if (ShowTrue)
                    show();
                else
                    hide();

                if (timerBack >= 0)
                    timerBack -= Time.deltaTime;


                if (timerBack <= 0)
                {
                    Bar[1].sizeDelta = Vector3.Lerp(Bar[1].sizeDelta, Bar[2].sizeDelta, 5 * Time.deltaTime);
                    // The bar stays shown until the back width is within 0.02 of the info width,
                    // then it fades out.
                    ShowTrue = (Bar[1].sizeDelta - Bar[2].sizeDelta).magnitude > 2 / 100f;
                }
            }
        }

        void hide()
        {
            for (int i = 0; i < img.Length; i++)
            {
                img[i].color = Color.Lerp(img[i].color, new Color(0, 0, 0, 0), 10 * Time.deltaTime);
            }
        }
        void show()
        {
            for (int i = 0; i < img.Length; i++)
            {
                img[i].color = Color.Lerp(img[i].color, color[i], 10 * Time.deltaTime);
            }
        }
    }
}

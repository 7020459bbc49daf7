/*
 * Shows a value as a row of bar images, enabling one bar per ten units and colouring the whole row
 * by threshold, with blinking in the lowest band.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudController : MonoBehaviour
{
    [SerializeField] private Image[] Bars;
    [SerializeField] private float teste;
    [SerializeField] private Blink blink;

    public void setState(float x)
    {
        // The cast binds before the division, so x = 47.9 gives 47 / 10 = 4 bars lit.
        int nBars = (int)x / 10;
        for (int i = 0; i < Bars.Length; i++)
        {
            if (i <= nBars -1)
            {
                Bars[i].enabled = true;
            }
            else
            {
                Bars[i].enabled = false;
            }
        }

        // Below 35 gives red with blinking, 35 up to but not including 65 gives yellow, and 65 or
        // more gives green; yellow and green both stop the blink.
        if (x < 35)
        {
            SetRedState();
        }
        else if (x < 65)
        {
            SetYellowState();
        }
        else
        {
            SetGreenState();
        }
    }

    /// <summary>
    /// Sets the lit count directly, leaving colour and blinking untouched, unlike setState.
    /// </summary>
    public void SetBarsActive(int amount)
    {
        for (var i = 0; i < Bars.Length; i++)
        {
            Bars[i].enabled = amount > i;
        }
    }

    public void SetGreenState()
    {
        ChangeColor(new Color(0, 255, 0));
        blink.StopBlink();
    }
    public void SetYellowState()
    {
        ChangeColor(new Color(255, 255, 0));
        blink.StopBlink();
    }
    public void SetRedState()
    {
        ChangeColor(new Color(255, 0, 0));
        blink.StartBlink();
    }

    public void ChangeColor(Color color)
    {
        for(int i = 0; i<Bars.Length;i++)
        {
            Bars[i].color = color;
        }
    }
}

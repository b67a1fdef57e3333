using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The full-screen fade of the intro (the scene object "ScreenFader"). FadeOut covers the screen
/// (alpha to 1), FadeIn uncovers it (alpha to 0); the alpha always lands exactly on 0 or 1. It is
/// kept across scene loads, because LoadMainMenu keeps fading with it while the main menu loads.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public float fadeSpeed = 2f;

    private float alpha;
    private float targetAlpha;
    private Image image;
    private Renderer screenRenderer;

    void Awake()
    {
        DontDestroyOnLoad(transform.root.gameObject);

        image = GetComponent<Image>();
        screenRenderer = GetComponent<Renderer>();
        if (image)
        {
            alpha = image.color.a;
        }
        targetAlpha = alpha;
    }

    public void FadeOut(bool instant)
    {
        targetAlpha = 1f;
        if (instant)
        {
            SetAlpha(1f);
        }
    }

    public void FadeIn(bool instant)
    {
        targetAlpha = 0f;
        if (instant)
        {
            SetAlpha(0f);
        }
    }

    public float GetAlpha()
    {
        return alpha;
    }

    void Update()
    {
        if (alpha != targetAlpha)
        {
            SetAlpha(Mathf.MoveTowards(alpha, targetAlpha, fadeSpeed * Time.deltaTime));
        }
    }

    private void SetAlpha(float value)
    {
        alpha = value;
        if (image)
        {
            Color c = image.color;
            c.a = alpha;
            image.color = c;
        }
        if (screenRenderer)
        {
            Color c = screenRenderer.material.color;
            c.a = alpha;
            screenRenderer.material.color = c;
        }
    }
}

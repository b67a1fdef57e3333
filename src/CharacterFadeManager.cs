using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a menu character (its renderers) or its name label (its Text) out and back in, when the
/// menu zooms on another character and back out.
/// </summary>
public class CharacterFadeManager : MonoBehaviour
{
    public float fadeSpeed = 2f;

    private Renderer[] renderers;
    private Text text;
    private float alpha = 1f;
    private float targetAlpha = 1f;

    void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();
        text = GetComponent<Text>();
    }

    public void FadeOutCharacter()
    {
        targetAlpha = 0f;
    }

    public void FadeInCharacter()
    {
        targetAlpha = 1f;
    }

    void Update()
    {
        if (alpha == targetAlpha)
        {
            return;
        }

        alpha = Mathf.MoveTowards(alpha, targetAlpha, fadeSpeed * Time.deltaTime);
        foreach (Renderer r in renderers)
        {
            Color c = r.material.color;
            c.a = alpha;
            r.material.color = c;
        }
        if (text)
        {
            Color c = text.color;
            c.a = alpha;
            text.color = c;
        }
    }
}

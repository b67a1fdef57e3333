using UnityEngine;

/// <summary>
/// The credits roll: ScrollDownHelper moves it up at scrollSpeed until it reaches endHeight
/// (local y), Reset puts it back at the top.
/// </summary>
public class CreditsHandler : MonoBehaviour
{
    public static CreditsHandler instance;

    public float scrollSpeed = 1f;
    public float endHeight = 10f;

    private Vector3 startPosition;
    private bool scrolling;

    void Awake()
    {
        instance = this;
        startPosition = transform.localPosition;
    }

    public void Reset()
    {
        scrolling = false;
        transform.localPosition = startPosition;
    }

    public void ScrollDownHelper()
    {
        scrolling = true;
    }

    void Update()
    {
        if (!scrolling)
        {
            return;
        }

        Vector3 position = transform.localPosition;
        position.y = Mathf.MoveTowards(position.y, endHeight, scrollSpeed * Time.deltaTime);
        transform.localPosition = position;
        if (position.y == endHeight)
        {
            scrolling = false;
        }
    }
}

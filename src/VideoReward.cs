/*
 * Hides its own object on Awake; for non-premium players it also shows the assigned video reward
 * object.
 */
using UnityEngine;

public class VideoReward : MonoBehaviour
{
    public GameObject _videoReward;

    void Awake()
    {
        if ((bool)Singleton<GlobalManager>.Instance.GetIsPremium())
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);
            _videoReward.SetActive(true);
        }
    }

    void Update()
    {

    }
}

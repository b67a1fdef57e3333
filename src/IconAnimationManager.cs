using UnityEngine;

public class IconAnimationManager : MonoBehaviour {

    // Animation component
    Animation anim;
	
    void Start () {
        // Get the animation component
        anim = gameObject.GetComponent<Animation>();
    }

    /// <summary>
    /// Start must have run first, or anim is still unset.
    /// </summary>
    public void PlayAnimation()
    {
        // Play the animation
        anim.Play();
    }
}

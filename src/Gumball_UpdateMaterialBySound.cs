using UnityEngine;

/// <summary>
/// Modify sound button based on setting
/// </summary>
public class Gumball_UpdateMaterialBySound : MonoBehaviour
{
    // Materials to change on/off based on the audio setting
    public Material _on;
    public Material _off;
    private Renderer _renderer;
    
    void Start()
	{
        _renderer = GetComponent<Renderer>();
	}
	
    /// <summary>
    /// This is polled every frame, so the material tracks the sound setting without any event from
    /// SoundManager.
    /// </summary>
    void Update()
	{
        if (SoundManager.gSoundEnabled)
        {
            _renderer.sharedMaterial = _on;
        }
        else
        {
            _renderer.sharedMaterial = _off;
        }
	}
}

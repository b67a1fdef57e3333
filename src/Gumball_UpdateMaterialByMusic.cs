using UnityEngine;

/// <summary>
/// Modify music button based on setting
/// </summary>
public class Gumball_UpdateMaterialByMusic : MonoBehaviour
{
    // Materials to change on/off based on the audio setting
	public Material _on;
    public Material _off;
    private Renderer _renderer;

    void Start()
	{
        _renderer = GetComponent<Renderer>();
	}
	
    void Update()
	{
        // This is checked every frame, so the button follows the setting wherever it is changed.
        if (SoundManager.gMusicEnabled)
        {
            _renderer.sharedMaterial = _on;
        }
        else
        {
            _renderer.sharedMaterial = _off;
        }
	}
}

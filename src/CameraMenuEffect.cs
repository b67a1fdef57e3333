/*
 * Animates the menu camera according to MainMenuManager's state. When a camera transition is
 * reported and the section has changed, Update picks that section's distance coefficient and
 * look-at target. While no transition is running, the view is not in character zoom and the target
 * is not the car-selection one, the camera faces its target and sways sideways along local x. The
 * sway's phase is measured from startTime.
 */
using UnityEngine;

public class CameraMenuEffect : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so other scripts can reach the camera once the scene has awoken.
    /// </summary>
    public static CameraMenuEffect instance;

    /// <summary>
    /// Per-section multipliers on xDistance; they scale the width of the sideways sway.
    /// </summary>
    public float distanceCoefficientMainMenu = 0.7f;
    public float distanceCoefficientCredits = 0.4f;
    public float distanceCoefficientSettings = 1f;
    public float distanceCoefficientModeSelection = 1f;
    public float distanceCoefficientCarSelection = 1f;
    public float distanceCoefficientTrackSelection = 1f;
    public float distanceCoefficientCharacterSelection = 1f;
    [HideInInspector]
    public float startTime;
    public float distanceCoefficient;
    public float xDistance; // X DISTANCE FROM CENTER
    public float yDistance; // Y DISTANCE FROM CENTER
    float xComponent;
    float yComponent;
    Vector3 centre;
    float degree;
    public float lookAtDistance = 5f;
    public float moveSpeed = 1f;

    [Space(20)]
    public Transform mainMenuCameraTransform;
    public Transform creditsCameraTransform;
    public Transform settingsCameraTransform;
    public Transform modeSelectionCameraTransform;
    public Transform carSelectionCameraTransform;
    public Transform trackSelectionCameraTransform;
    public Transform characterSelectionCameraTransform;

    [Space(20)]
    public Transform currentLookAtTransform;
    [Space(10)]
    public Transform mainMenuCameraLookAtTransform;
    public Transform creditsCameraLookAtTransform;
    public Transform settingsCameraLookAtTransform;
    public Transform modeSelectionCameraLookAtTransform;
    public Transform carSelectionCameraLookAtTransform;
    public Transform trackSelectionCameraLookAtTransform;
    public Transform characterSelectionCameraLookAtTransform;

    /// <summary>
    /// Last section this script reacted to. Retargeting happens once per section change, not every
    /// frame of the transition.
    /// </summary>
    MainMenuManager.sections currentSection;

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start () {
        // Start of the sway's time base. At elapsed time 0, cos(π/2) = 0, so the camera begins at
        // x = 0.
        startTime = Time.time;
        distanceCoefficient = distanceCoefficientMainMenu;
        currentSection = MainMenuManager.instance.currentSection;
        centre = transform.localPosition; // REMEMBER THE CENTRE vector3
        currentLookAtTransform = mainMenuCameraLookAtTransform;
    }
	
	// Update is called once per frame
	void Update () {
        if (MainMenuManager.instance.cameraInTransition && currentSection != MainMenuManager.instance.currentSection)
        {
            currentSection = MainMenuManager.instance.currentSection; 
            
            switch(currentSection)
            {
                case MainMenuManager.sections.carSelection:
                    distanceCoefficient = distanceCoefficientCarSelection;
                    currentLookAtTransform = carSelectionCameraLookAtTransform;
                    break;
                case MainMenuManager.sections.characterSelection:
                    distanceCoefficient = distanceCoefficientCharacterSelection;
                    currentLookAtTransform = characterSelectionCameraLookAtTransform;
                    break;
                case MainMenuManager.sections.credits:
                    distanceCoefficient = distanceCoefficientCredits;
                    currentLookAtTransform = creditsCameraLookAtTransform;
                    break;
                case MainMenuManager.sections.mainMenu:
                    distanceCoefficient = distanceCoefficientMainMenu;
                    currentLookAtTransform = mainMenuCameraLookAtTransform;
                    break;
                case MainMenuManager.sections.modeSelection:
                    distanceCoefficient = distanceCoefficientModeSelection;
                    currentLookAtTransform = modeSelectionCameraLookAtTransform;
                    break;
                case MainMenuManager.sections.settings:
                    distanceCoefficient = distanceCoefficientSettings;
                    currentLookAtTransform = settingsCameraLookAtTransform;
                    break;
                case MainMenuManager.sections.trackSelection:
                    distanceCoefficient = distanceCoefficientTrackSelection;
                    currentLookAtTransform = trackSelectionCameraLookAtTransform;
                    break;
                // characterZoom and any other section keep the previous coefficient and look-at
                // target.
                default:
                    break;
            }
        }
        else if (!MainMenuManager.instance.cameraInTransition && 
            MainMenuManager.instance.currentSection != MainMenuManager.sections.characterZoom && 
            currentLookAtTransform!=carSelectionCameraLookAtTransform)
        {
            // Targeting the car-selection look-at suppresses the sway entirely, so that section
            // keeps whatever pose the transition left.
            transform.LookAt(currentLookAtTransform);
            // This equals −xDistance·coefficient·sin(elapsed·moveSpeed). For example, xDistance 2
            // on the main menu (0.7) swings x between −1.4 and 1.4.
            xComponent = xDistance * distanceCoefficient * Mathf.Cos((Time.time - startTime) * moveSpeed + Mathf.PI / 2f);
            // Local y is forced to 0 and z is kept.
            transform.localPosition = new Vector3(xComponent, 0, transform.localPosition.z);
        }
	}
}

/*
 * Drives a menu in which one camera rig travels between fixed viewpoints for mode, car, track and
 * character selection, credits and settings. UI buttons call the public methods, often with
 * section names such as "Next" and "Back". OnMoveCamera picks the next section from
 * currentSection, runs MoveCameraTo, and opens a buy screen when the chosen car or character is
 * not owned. Car boxes slide forward, back and into zoom through lerp coroutines, and their stat
 * bars are shader floats animated from CarModifiers and CharModifiers values. The flags
 * cameraInTransition, zoomedInBox and the two box-running flags gate input while these coroutines
 * run, and every choice is written to the GameplayManager singleton before a race starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using RenderFx;
using UnityEngine.Audio;
using Parse;

public class MainMenuManager : MonoBehaviour {

	/// <summary>
	/// Screens the camera can stand at. characterZoom has no anchor of its own: ZoomInOnCharacter
	/// sets it when the camera flies to one character, and MoveCameraTo sets every other value as
	/// it departs.
	/// </summary>
	public enum sections {
		mainMenu,
		modeSelection,
		carSelection,
		trackSelection,
		characterSelection,
		credits,
		settings,
		characterZoom
	};
	/// <summary>
	/// Set in Awake to the latest MainMenuManager that woke, so a reloaded menu scene replaces the
	/// reference left by an earlier one.
	/// </summary>
	public static MainMenuManager instance;

	/// <summary>
	/// Prompt offering a rewarded video before a race. While it is active OnZoomOutOfCharacter does
	/// nothing, and ShowRewardedVideo and ContinueWithStartGame both hide it.
	/// </summary>
	public GameObject videoRewardTurbo;


	/// <summary>
	/// Rig that MoveCameraTo and ZoomInOnCharacter ease toward each anchor transform, while the
	/// main camera is eased to its local origin and identity rotation under its parent.
	/// </summary>
	public GameObject cameraHelper;

	public GameObject newTournament;
	public GameObject continueTournament;	
	/// <summary>
	/// Panel offering a new or continued tournament. While it is shown, the "Mode" and
	/// car-selection "Back" paths of OnMoveCamera do not run.
	/// </summary>
	public GameObject tounamentOptions;

	[Space(20)]
	public Image nextImage;
	public Image backImage;
	public Image toMainMenuImage;
	public Image startGame;

	[Space(20)]
	public GameObject[] CarBoxes;
	/// <summary>
	/// Local position and Euler angles of the front slot a chosen box slides into;
	/// BringCarBoxForward, ZoomOutOfCarBox and OnZoomOutOfCharacter all return a box to these
	/// values.
	/// </summary>
	public Vector3 selectedCarBoxPosition;
	public Vector3 selectedCarBoxRotation;
	/// <summary>
	/// Index of the box standing in front, which the next selection pushes back; -1 means none, and
	/// OnBringBoxForward ignores a click on this same box.
	/// </summary>
	private int deselectedBox = -1;
	/// <summary>
	/// Written at the start of BringCarBoxForward from the box's world Euler angles and read by
	/// PushDeselectedBoxBack as the rotation to ease toward.
	/// </summary>
	public Vector3 originalBoxRotation;
	/// <summary>
	/// Home local position of the box in front. It is stored only once BringCarBoxForward has
	/// finished, so a push-back started alongside a new bring-forward still targets the previous
	/// box's home.
	/// </summary>
	private Vector3 selectedBoxOriginalPosition;
	/// <summary>
	/// Box whose stats, modifiers and placement the later screens use. It stays -1 until a box is
	/// first brought forward, and SetBaseValuesBars, both stats animations and ZoomInOnCharacter
	/// index CarBoxes with it.
	/// </summary>
	private int selectedCarBoxIndex = -1;
	/// <summary>
	/// True while the matching coroutine runs; OnBringBoxForward accepts a new box only when both
	/// flags are false.
	/// </summary>
	private bool bringCarBoxForwardRunning;
	private bool pushDeselectedBoxBackRunning;
	private bool coroutineRunning;
	public GameObject[] carLocks;
	/// <summary>
	/// Rebuilt by RandomizeAICar and RandomizeAICharacter on each call; slot 0 holds the player's
	/// pick and later slots the distinct AI picks.
	/// </summary>
	private int[] alreadyUsedCars;
	private int[] alreadyUsedCharacters;

	[Space(20)]
	public GameObject buyScreen;
	public GameObject purchasableItemTitle;
	public GameObject currentCoins;
	public GameObject carBuyButton;
	public GameObject characterBuyButton;

	[Space(20)]
	public Transform mainMenuCameraTransform;
	public Transform creditsCameraTransform;
	public Transform settingsCameraTransform;
	public Transform modeSelectionCameraTransform;
	public Transform carSelectionCameraTransform;
	public Transform zoomedInBoxTransform;
	public Transform trackSelectionCameraTransform;
	public Transform characterSelectionCameraTransform;

	[Space(20)]
	public Transform[] characterCarBoxTransform;

	[Space(20)]
	public GameObject zoomOutOfCharacter;
	/// <summary>
	/// Camera anchors for zooming in on each character, indexed like Characters;
	/// characterDialogTransforms give the matching place for the dialog canvas.
	/// </summary>
	public Transform[] characterTransforms;
	public Transform[] characterDialogTransforms;
	public GameObject[] characterLocks;
	public GameObject[] characterClickLocks;

	[Space(20)]
	public GameObject[] Characters;
	public GameObject[] CharactersName;

	/// <summary>
	/// Shared progress value for the bar animations: ShowStatsOnBoxAnimation and
	/// AddCharModStatsAnimation each reset it to 0 and advance it per frame, and
	/// PushDeselectedBoxBack sets it to 0 as well.
	/// </summary>
	private float currentShaderValue;

	/// <summary>
	/// True once a box has finished zooming in; SpinCar keeps turning the car while it holds, and
	/// ZoomOutOfCarBox clears it after the box is back in the front slot.
	/// </summary>
	private bool zoomedInBox;
	private GameObject zoomInButton;
	private GameObject zoomOutButton;

	public GameObject characterContainer;

	[Space(20)]
	public GameObject[] challangeSprites;
	public GameObject[] clickedSprites;

	[Space(20)]
	public GameObject Larry;
	public GameObject dynamicCanvas;
	public GameObject larryFace;
	public GameObject gumballLogoSign;

	[Space(20)]
	public GameObject highlight1v1;
	public GameObject highlightArena;
	public GameObject highlightElimination;
	public GameObject highlightNormal;
	public GameObject highlightTournament;

	/// <summary>
	/// Section the camera is at or heading to. MoveCameraTo writes it before moving, so input
	/// guards see the destination during a transition.
	/// </summary>
	[HideInInspector]
	public sections currentSection;
	/// <summary>
	/// True while a camera or box move runs; OnMoveCamera returns at once and the zoom and
	/// selection handlers refuse input while it is set.
	/// </summary>
	[HideInInspector]
	public bool cameraInTransition;
	/// <summary>
	/// Keeps FlashHighlight looping; set on entering mode selection and cleared on the way back to
	/// the main menu.
	/// </summary>
	private bool flashBaseHighlight;
	/// <summary>
	/// Character last clicked; the characterZoom branch of OnMoveCamera and BuyCharacter check and
	/// buy this index.
	/// </summary>
	private int currentCharacter;

	/// <summary>
	/// Mode-selection scenery, shown on entering mode selection and hidden on returning to the main
	/// menu.
	/// </summary>
	[SerializeField]GameObject GameModeObjects;

	/// <summary>
	/// Taken from this same GameObject in Awake; BuyCoins forwards every purchase to it.
	/// </summary>
	[Space(20)]
	private IAPManager iapManager;

	[Space(20)]
	public GameObject tournamentStand;
	/// <summary>
	/// Countdown text. Start hides the object two levels above it when a tournament can already be
	/// played.
	/// </summary>
	public Text tournamentTimerText;

	[Space(20)]
	public GameObject mapLockedInfo;

	/// <summary>
	/// Groups whose mixers expose the "music_volume" and "sfx_volume" parameters written in Start,
	/// ToggleMusic and ToggleSFX; 0 dB plays at full level and -80 dB is effectively silent.
	/// </summary>
	[Header("Audio Mixer Group")]
	[Space(20)]
	public AudioMixerGroup _MUSIC;
	public AudioMixerGroup _SFX;

	// Use this for initialization
	void Awake () {
		
		// Awake runs before any Start, so the instance is in place and the lock icons already
		// match ownership before the first frame.
		if (MainMenuManager.instance != this) {
			MainMenuManager.instance = this;
		}

		// Owned cars lose their lock icon, and every box has its stat bars and texts hidden until
		// it is brought forward. carLocks needs at least as many entries as CarBoxes.
		for (int i = 0; i < CarBoxes.Length; i++) 
		{
			if(Singleton<GlobalManager>.Instance.GetIsCarAvailable(i))
			{
				carLocks[i].SetActive(false);
			}
			ToggleCarStats(false,i);
		}

		// Eight characters are checked by index, so characterLocks and characterClickLocks need at
		// least eight entries each; only owned characters lose both locks.
		for(int i = 0; i < 8; i++)
		{
			if(Singleton<GlobalManager>.Instance.GetIsCharacterAvailable(i))
			{
				characterLocks[i].SetActive(false);
				characterClickLocks[i].SetActive(false);
			}
		}

		iapManager = GetComponent<IAPManager>();
	}

	void Start()
	{
		// Arcade progress is cleared when it reports it should reset, and the track choice starts
		// again from index 0.
		if(Singleton<GameplayManager>.Instance.arcadeMode.GetShouldReset())
		{
			Singleton<GameplayManager>.Instance.arcadeMode.ResetProgress();
		}
		Singleton<GameplayManager>.Instance.SetTrack(0);

		// The saved music and sound settings (read by SoundManager) are applied to the mixer.
		_MUSIC.audioMixer.SetFloat ("music_volume", SoundManager.gMusicEnabled ? 0.0f : -80.0f);
		_SFX.audioMixer.SetFloat ("sfx_volume", SoundManager.gSoundEnabled ? 0.0f : -80.0f);

		// When a tournament is locked the stand turns gray and TickTournamentTime refreshes the
		// countdown. Renderer.material gives the stand its own material instance, so the gray does
		// not reach other objects sharing that material.
		if(!Singleton<GameplayManager>.Instance.tournamentTime.CanPlayTournament())
		{
			tournamentStand.GetComponent<Renderer>().material.color = Color.gray;
			StartCoroutine(TickTournamentTime());
		}
		else
		{
			tournamentTimerText.gameObject.transform.parent.parent.gameObject.SetActive(false);
		}
	}

	private IEnumerator TickTournamentTime()
	{
		// Ticks once per second, with the first text shown after the first wait; the loop and its
		// updates end on the first check where a tournament can be played.
		while(!Singleton<GameplayManager>.Instance.tournamentTime.CanPlayTournament())
		{
			yield return new WaitForSeconds(1.0f);
			tournamentTimerText.text = Singleton<GameplayManager>.Instance.tournamentTime.GetTimeLeft();
		}
	}

	/// <summary>
	/// Accepted only in character selection, with the back button showing and no camera move
	/// running. The pick and that character's modifiers go to player slot 0, then the camera zooms
	/// in.
	/// </summary>
	public void OnSelectCharacter(int num)
	{
		if(backImage.isActiveAndEnabled && currentSection == sections.characterSelection && !cameraInTransition)
		{
			currentCharacter = num;
			startGame.gameObject.SetActive(true);
			Singleton<GameplayManager>.Instance.SetCharacter(num, GameplayManager.EPlayerType.Player, 0);
			Singleton<GameplayManager>.Instance.SetCharModifiers(0, Characters[num].GetComponent<CharModifiers>());

			ActivateClickedSprite(num);

			// Started by name, which allows a single argument, here the character index.
			StartCoroutine("ZoomInOnCharacter", num);
		}
	}

	/// <summary>
	/// Character whose selected sprite is showing; -1 when none, and ActivateChallengeSprite sets
	/// it back to -1.
	/// </summary>
	int previousSelectedCharacter = -1;
	/// <summary>
	/// Shows the clicked character's selected sprite and restores the idle sprite of the one
	/// selected before.
	/// </summary>
	private void ActivateClickedSprite(int num)
	{
		challangeSprites[num].SetActive(false);
		clickedSprites[num].SetActive(true);
		if(previousSelectedCharacter != -1)
		{
			challangeSprites[previousSelectedCharacter].SetActive(true);
			clickedSprites[previousSelectedCharacter].SetActive(false);
		}
		previousSelectedCharacter = num;
	}

	/// <summary>
	/// Fades everyone else out, flies the rig to the character's anchor, parks the selected car box
	/// beside the character, places the dialog canvas and then animates the character's modifiers
	/// onto the car bars.
	/// </summary>
	private IEnumerator ZoomInOnCharacter(int index)
	{
		SoundManager.instance.StopTypingSound();
		FadeOtherCharactersOut(index);

		toMainMenuImage.gameObject.SetActive(false);
		backImage.gameObject.SetActive(false);
		zoomOutOfCharacter.SetActive(true);
		DialogManager.instance.staticCanvasText.transform.parent.gameObject.SetActive(false);
		// Switching to characterZoom keeps OnSelectCharacter from accepting another click, and
		// makes OnMoveCamera treat the next "Next" as starting the race.
		currentSection = sections.characterZoom;
		Vector3 cameraHeleprTempPos = cameraHelper.transform.position;
		cameraInTransition = true;

		// The factor grows 20% per step: 0.04, 0.048, 0.0576 and so on. Lerp clamps its factor at
		// 1, and step 19 uses 0.04 × 1.2^18 ≈ 1.06, so the helper lands exactly on the anchor then
		// and the loop ends, after roughly 0.6 s of 0.03 s waits.
		float lerpNumber = 0.04f;
		while(cameraHelper.transform.position != characterTransforms[index].position)
		{
			cameraHeleprTempPos.x = Mathf.Lerp (cameraHeleprTempPos.x, characterTransforms [index].position.x, lerpNumber);
			cameraHeleprTempPos.z = Mathf.Lerp (cameraHeleprTempPos.z, characterTransforms [index].position.z, lerpNumber);
			cameraHeleprTempPos.y = Mathf.Lerp (cameraHeleprTempPos.y, characterTransforms [index].position.y, lerpNumber);
			cameraHelper.transform.position = cameraHeleprTempPos;
			cameraHelper.transform.rotation = Quaternion.Lerp (cameraHelper.transform.rotation, characterTransforms [index].rotation, lerpNumber);

			Camera.main.transform.localPosition = Vector3.Lerp(Camera.main.transform.localPosition, Vector3.zero, lerpNumber);
			Camera.main.transform.localRotation = Quaternion.Lerp(Camera.main.transform.localRotation, Quaternion.identity, lerpNumber);


			yield return new WaitForSeconds(0.03f);
			lerpNumber += lerpNumber * 0.2f;
		}


		// Needs selectedCarBoxIndex from an earlier car selection; the box is moved in world space
		// from the front slot to the place beside this character.
		CarBoxes[selectedCarBoxIndex].transform.position = characterCarBoxTransform[index].position;
		CarBoxes[selectedCarBoxIndex].transform.rotation = characterCarBoxTransform[index].rotation;

		DialogManager.instance.dynamicCanvasText.transform.parent.gameObject.SetActive(true);
		FillInDynamicCanvas(index);
		dynamicCanvas.transform.position = characterDialogTransforms[index].position;
		dynamicCanvas.transform.rotation = characterDialogTransforms[index].rotation;
		cameraInTransition = false;

		// Bars first snap to the car's own values; after 0.3 s the character's modifiers are
		// animated on top of them.
		SetBaseValuesBars();
		SoundManager.instance.PlayCharacterSound(currentCharacter);

		// AddCharModStatsAnimation below is started by name so that SetBaseValuesBars can stop it
		// by name.
		yield return new WaitForSeconds (0.3f);

		//Animate in added char mod bars
		StartCoroutine ("AddCharModStatsAnimation", Characters[(int)Singleton<GameplayManager>.Instance.CurrentCharacter]);
	}

	/// <summary>
	/// Maps character indexes 0 to 7 to their dialog keys on the dynamic canvas; any other index
	/// shows nothing.
	/// </summary>
	void FillInDynamicCanvas(int index)
	{
		switch (index) {
		case 0:
			DialogManager.instance.ShowDialog ("GumballDialog", DialogManager.CanvasType.dynamicCanvas);
			break;
		case 1:
			DialogManager.instance.ShowDialog ("DarwinDialog", DialogManager.CanvasType.dynamicCanvas);
			break;
		case 2:
			DialogManager.instance.ShowDialog ("AnaisDialog", DialogManager.CanvasType.dynamicCanvas);
			break;
		case 3:
			DialogManager.instance.ShowDialog ("NicoleDialog", DialogManager.CanvasType.dynamicCanvas);
			break;
		case 4:
			DialogManager.instance.ShowDialog ("RichardDialog", DialogManager.CanvasType.dynamicCanvas);
			break;
		case 5:
			DialogManager.instance.ShowDialog ("PennyDialog", DialogManager.CanvasType.dynamicCanvas);
			break;
		case 6:
			DialogManager.instance.ShowDialog ("TobiasDialog", DialogManager.CanvasType.dynamicCanvas);
			break;
		case 7:
			DialogManager.instance.ShowDialog ("BananaJoeDialog", DialogManager.CanvasType.dynamicCanvas);
			break;
		}
	}

	/// <summary>
	/// Fades out every CharacterFadeManager under every character and name object except the given
	/// index, leaving only the chosen one visible; FadeCharactersIn reverses it.
	/// </summary>
	private void FadeOtherCharactersOut(int index)
	{
		for (int  i = 0; i < Characters.Length; i++) 
		{
			if(i != index)
			{
				CharacterFadeManager[] allFades = Characters[i].GetComponentsInChildren<CharacterFadeManager>();
				foreach(CharacterFadeManager charFade in allFades)
				{
					charFade.FadeOutCharacter();
				}
			}
		}

		for (int  i = 0; i < CharactersName.Length; i++) 
		{
			if(i != index)
			{
				CharacterFadeManager[] allFades = CharactersName[i].GetComponentsInChildren<CharacterFadeManager>();
				foreach(CharacterFadeManager charFade in allFades)
				{
					charFade.FadeOutCharacter();
				}
			}
		}
	}

	// function used in editor to zoom out of character
	public void OnZoomOutOfCharacter()
	{
		// While the rewarded-video prompt is open the zoom-out does nothing, so the prompt must be
		// answered first.
		if(videoRewardTurbo.active)
		{
			Debug.Log("AZA PORCO DIO 2");
			return;
		}
		if(!cameraInTransition)
		{
			
			SoundManager.instance.StopTypingSound();
			// The box leaves its place beside the character and returns to the front slot, set in
			// local coordinates.
			CarBoxes[selectedCarBoxIndex].transform.localPosition = selectedCarBoxPosition;
			CarBoxes[selectedCarBoxIndex].transform.localEulerAngles = selectedCarBoxRotation;
			// Fading uses previousSelectedCharacter before ActivateChallengeSprite resets it to
			// -1, so this order has to stay.
			FadeCharactersIn(previousSelectedCharacter);
			ActivateChallengeSprite(previousSelectedCharacter);

			toMainMenuImage.gameObject.SetActive(true);
			backImage.gameObject.SetActive(true);
			zoomOutOfCharacter.SetActive(false);
			// MoveCameraTo sets currentSection back to characterSelection as soon as it starts.
			StartCoroutine(MoveCameraTo(characterSelectionCameraTransform, sections.characterSelection));
		}
	}

	/// <summary>
	/// Fades in everyone but the given index, which was never faded out, then snaps the bars back
	/// to the car's base values, which also stops any character-modifier animation.
	/// </summary>
	private void FadeCharactersIn(int index)
	{
		for (int  i = 0; i < Characters.Length; i++) 
		{
			if(i != index)
			{
				CharacterFadeManager[] allFades = Characters[i].GetComponentsInChildren<CharacterFadeManager>();
				foreach(CharacterFadeManager charFade in allFades)
				{
					charFade.FadeInCharacter();
				}
			}
		}

		for (int  i = 0; i < CharactersName.Length; i++) 
		{
			if(i != index)
			{
				CharacterFadeManager[] allFades = CharactersName[i].GetComponentsInChildren<CharacterFadeManager>();
				foreach(CharacterFadeManager charFade in allFades)
				{
					charFade.FadeInCharacter();
				}
			}
		}
		SetBaseValuesBars();
	}

	/// <summary>
	/// Hides the start button and returns the given character to its idle sprite; num has to be a
	/// valid index here, not -1.
	/// </summary>
	private void ActivateChallengeSprite(int num)
	{
		startGame.gameObject.SetActive(false);
		challangeSprites[num].SetActive(true);
		clickedSprites[num].SetActive(false);
		previousSelectedCharacter = -1;
	}

	//funciton used in editor to bring box towards camera
	public void OnBringBoxForward(int boxNumber)
	{
		// The car choice is stored when its box starts to move, which only happens if no box is
		// already moving and the box is not the one already in front.
		if(backImage.isActiveAndEnabled && currentSection == sections.carSelection && !zoomedInBox)
		{
			// Both moves start together: the previous front box slides home while the new one
			// comes forward. StartCoroutine runs each until its first yield at once, inside this
			// call.
			if(bringCarBoxForwardRunning == false && pushDeselectedBoxBackRunning == false && boxNumber != deselectedBox)
			{
				Singleton<GameplayManager>.Instance.SetCar(boxNumber, GameplayManager.EPlayerType.Player, 0);
				Singleton<GameplayManager>.Instance.SetCarModifiers(0, CarBoxes[boxNumber].GetComponent<CarModifiers>());
				// Set before the coroutines start so that a second click in the same frame is
				// rejected.
				bringCarBoxForwardRunning = true;
				StartCoroutine(PushDeselectedBoxBack(deselectedBox));
				StartCoroutine(BringCarBoxForward(boxNumber));
				SoundManager.instance.PlayWhooshSound ();
			}
		}

		
	}

	/// <summary>
	/// Shows or hides the three stat bars and every Text on the Canvas inside the box's first
	/// child. A negative boxNumber, as passed when no box is in front, does nothing.
	/// </summary>
	public void ToggleCarStats(bool visible, int boxNumber)
	{
		if(boxNumber >= 0)
		{
			// Walks the first child of the box. Bars are matched by name fragment: top speed,
			// acceleration and turn radius are toggled here.
			foreach(Transform childBar in CarBoxes[boxNumber].transform.GetChild(0))
			{
				if(childBar.name.Contains("topSpeed"))
				{
					childBar.GetComponent<MeshRenderer>().enabled = visible;
				}
				else if(childBar.name.Contains("acceleration")){
					childBar.GetComponent<MeshRenderer>().enabled = visible;

				}
				else if(childBar.name.Contains("turnRadius")){
					childBar.GetComponent<MeshRenderer>().enabled = visible;
				}
			}

			// The box's first child needs a Canvas somewhere below it; the first one found is
			// used.
			foreach(Transform childImage in CarBoxes[boxNumber].transform.GetChild(0).GetComponentInChildren<Canvas>().transform)
			{
				if(childImage.GetComponent<Text>())
				{
					childImage.GetComponent<Text>().enabled = visible;
				}
			}
		}
	}

	//coroutine used to bring box forward and rotate it to desired position
	public IEnumerator BringCarBoxForward(int boxNumber)
	{
		DialogManager.instance.staticCanvasTextCar.transform.parent.gameObject.SetActive(true);
		DialogManager.instance.ShowDialog("CarSelectedDialog", DialogManager.CanvasType.staticCanvas);
		DialogManager.instance.ShowDialog("CarSelectedDialog", DialogManager.CanvasType.staticCanvas);

		selectedCarBoxIndex = boxNumber;
		float lerpNumber = 0.03f;

		// Runs before the first yield, so the stats and the Next button appear on the click
		// itself.
		ToggleCarStats(true, selectedCarBoxIndex);

		nextImage.gameObject.SetActive(true);
		Vector3 tempOriginalPosition = CarBoxes[boxNumber].transform.localPosition;
		originalBoxRotation = CarBoxes[boxNumber].transform.eulerAngles;

		Vector3 tempEulerAngles = CarBoxes[boxNumber].transform.localEulerAngles;

		// Only x is compared. The factor starts at 0.03 and grows 60% per step; step 9 uses 0.03 ×
		// 1.6^8 ≈ 1.29, which Lerp clamps to 1, snapping position and angles onto the slot.
		while(CarBoxes[boxNumber].transform.localPosition.x != selectedCarBoxPosition.x)
		{
			CarBoxes[boxNumber].transform.localPosition = 	Vector3.Lerp (CarBoxes [boxNumber].transform.localPosition, selectedCarBoxPosition, lerpNumber);
			tempEulerAngles.x = 							Mathf.Lerp (tempEulerAngles.x, selectedCarBoxRotation.x, lerpNumber);
			tempEulerAngles.y = 							Mathf.Lerp (tempEulerAngles.y, selectedCarBoxRotation.y, lerpNumber);
			tempEulerAngles.z = 							Mathf.Lerp (tempEulerAngles.z, selectedCarBoxRotation.z, lerpNumber);
			CarBoxes[boxNumber].transform.localEulerAngles = tempEulerAngles;
			lerpNumber += lerpNumber * 0.6f;
			yield return new WaitForSeconds(0.03f);
		}
		// Stored only after the box has arrived, so the concurrent push-back of the old box works
		// with the previous home position.
		selectedBoxOriginalPosition = tempOriginalPosition;
		// This box is now the one the next selection pushes back, and further clicks on it are
		// ignored by OnBringBoxForward.
		deselectedBox = boxNumber;
		bringCarBoxForwardRunning = false;

		StartCoroutine (ShowStatsOnBoxAnimation (CarBoxes [boxNumber]));

		// Started by name so that PushDeselectedBoxBack and ZoomInOnCarBox can stop it by name.
		StartCoroutine("CarWiggleInBox", CarBoxes[boxNumber]);
	}

	/// <summary>
	/// Zeroes the _value shader float on the three bars so that ShowStatsOnBoxAnimation always
	/// grows them from empty.
	/// </summary>
	void ResetCarStats(GameObject carBox)
	{
		//Reset values of ChecBoxes Stats;
		foreach (Transform childBar in carBox.transform.GetChild(0)) {
			if(childBar.name.Contains("topSpeed"))
			{
				childBar.gameObject.GetComponent<MeshRenderer>().material.SetFloat("_value", 0.0f );
			}
			else if(childBar.name.Contains("acceleration")){
				childBar.gameObject.GetComponent<MeshRenderer>().material.SetFloat("_value", 0.0f );

			}
			else if(childBar.name.Contains("turnRadius")){
				childBar.gameObject.GetComponent<MeshRenderer>().material.SetFloat("_value", 0.0f );

			}
			
		}
	}

	/// <summary>
	/// Gives the object under the box's first Rigidbody a small upward impulse of 0.03 so the car
	/// bounces in its box; that first child must carry a Rigidbody of its own.
	/// </summary>
	public IEnumerator CarWiggleInBox(GameObject carBox)
	{
		Rigidbody body = carBox.GetComponentInChildren<Rigidbody>();
		Vector3 startPos = body.transform.GetChild(0).transform.position;
		body.transform.GetChild(0).position = startPos;
		body.transform.GetChild(0).GetComponent<Rigidbody>().AddForce(Vector3.up * 0.03f, ForceMode.Impulse);

		yield return new WaitForSeconds(2.0f);
	}

	/// <summary>
	/// Grows the three bars from 0 to half the car's modifier values. The bars are found on
	/// CarBoxes[selectedCarBoxIndex] while the values come from carBox, so callers pass the
	/// selected box.
	/// </summary>
	public IEnumerator ShowStatsOnBoxAnimation(GameObject carBox)
	{

		Material topSpeedBar = null, accelerationBar = null, turnRadiusBar = null;
		foreach (Transform childBar in this.CarBoxes[this.selectedCarBoxIndex].transform.GetChild(0)) {
			if(childBar.name.Contains("topSpeed"))
			{
				topSpeedBar = childBar.GetComponent<MeshRenderer>().material;
			}
			else if(childBar.name.Contains("acceleration")){
				accelerationBar = childBar.GetComponent<MeshRenderer>().material;

			}
			else if(childBar.name.Contains("turnRadius")){
				turnRadiusBar = childBar.GetComponent<MeshRenderer>().material;

			}
		}

		// Only the top-speed bar is checked; the other two are used as if present once it is.
		if(topSpeedBar == null)
		{
			Debug.Log("No bars found");
			yield break;
		}

		// Example: a maxSpeedMod of 1.2 gives a bar target of 0.6.
		float carTopSpeed = carBox.GetComponent<CarModifiers>().maxSpeedMod / 2;
		float carMaxAcceleration = carBox.GetComponent<CarModifiers>().maxAccelerationMod / 2;
		float carTurnRadius = carBox.GetComponent<CarModifiers>().turnRadiusMod / 2;

		ResetCarStats(carBox);

		currentShaderValue = 0;

		// currentShaderValue rises by 2 per second, so a run lasts about 0.55 s. Each bar follows
		// it while its stored value is below target and is then pinned: with a 0.6 target the bar
		// tracks 0, 0.03 and so on, and the frame after it reaches or passes 0.6 it is set to
		// exactly 0.6.
		while(currentShaderValue <= 1.1f)
		{
			if(topSpeedBar.GetFloat("_value") < carTopSpeed)
			{
				topSpeedBar.SetFloat("_value", currentShaderValue);
			}
			else
			{
				topSpeedBar.SetFloat("_value", carTopSpeed);
			}
			if(accelerationBar.GetFloat("_value") < carMaxAcceleration)
			{
				accelerationBar.SetFloat("_value", currentShaderValue);
			}
			else
			{
				accelerationBar.SetFloat("_value", carMaxAcceleration);
			}
			if(turnRadiusBar.GetFloat("_value") < carTurnRadius)
			{
				turnRadiusBar.SetFloat("_value", currentShaderValue);
			}
			else
			{
				turnRadiusBar.SetFloat("_value", carTurnRadius);
			}


			currentShaderValue += Time.deltaTime * 2;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Snaps the selected box's bars to half the car's modifiers, stopping any running
	/// AddCharModStatsAnimation first so that the two never write the bars together.
	/// selectedCarBoxIndex must be a valid box.
	/// </summary>
	public void SetBaseValuesBars()
	{
		StopCoroutine("AddCharModStatsAnimation");

		Material topSpeedBar = null, accelerationBar = null, turnRadiusBar = null;
		foreach (Transform childBar in this.CarBoxes[this.selectedCarBoxIndex].transform.GetChild(0)) {
			if(childBar.name.Contains("topSpeed"))
			{
				topSpeedBar = childBar.GetComponent<MeshRenderer>().material;
			}
			else if(childBar.name.Contains("acceleration")){
				accelerationBar = childBar.GetComponent<MeshRenderer>().material;

			}
			else if(childBar.name.Contains("turnRadius")){
				turnRadiusBar = childBar.GetComponent<MeshRenderer>().material;

			}
		}

		if(topSpeedBar == null)
		{
			Debug.Log("No bars found");
			return;
		}

		float carTopSpeed = CarBoxes[selectedCarBoxIndex].GetComponent<CarModifiers>().maxSpeedMod / 2;
		float carMaxAcceleration = CarBoxes[selectedCarBoxIndex].GetComponent<CarModifiers>().maxAccelerationMod / 2;
		float carTurnRadius = CarBoxes[selectedCarBoxIndex].GetComponent<CarModifiers>().turnRadiusMod / 2;

		topSpeedBar.SetFloat("_value", carTopSpeed);
		accelerationBar.SetFloat("_value", carMaxAcceleration);
		turnRadiusBar.SetFloat("_value", carTurnRadius);
	}

	/// <summary>
	/// Moves each bar from the car's base value, half its modifier, toward that base times the
	/// character's modifier.
	/// </summary>
	public IEnumerator AddCharModStatsAnimation(GameObject character)
	{
		Material topSpeedBar = null, accelerationBar = null, turnRadiusBar = null;
		foreach (Transform childBar in CarBoxes[selectedCarBoxIndex].transform.GetChild(0)) {
			if(childBar.name.Contains("topSpeed"))
			{
				topSpeedBar = childBar.GetComponent<MeshRenderer>().material;
			}
			else if(childBar.name.Contains("acceleration")){
				accelerationBar = childBar.GetComponent<MeshRenderer>().material;

			}
			else if(childBar.name.Contains("turnRadius")){
				turnRadiusBar = childBar.GetComponent<MeshRenderer>().material;

			}
		}


		float charTopSpeed = character.GetComponent<CharModifiers>().maxSpeedMod;
		float charMaxAcceleration = character.GetComponent<CharModifiers>().maxAccelerationMod;
		float charTurnRadius = character.GetComponent<CharModifiers>().turnRadiusMod;

		if(topSpeedBar == null)
		{
			Debug.Log("No bars found");
			yield break;
		}

		float carTopSpeed = CarBoxes[selectedCarBoxIndex].GetComponent<CarModifiers>().maxSpeedMod / 2;
		float carMaxAcceleration = CarBoxes[selectedCarBoxIndex].GetComponent<CarModifiers>().maxAccelerationMod / 2;
		float carTurnRadius = CarBoxes[selectedCarBoxIndex].GetComponent<CarModifiers>().turnRadiusMod / 2;

		// Example: a car maxSpeedMod of 1.2 gives base 0.6; a character maxSpeedMod of 1.1 gives
		// goal 0.66, and 0.9 gives 0.54. A character modifier of exactly 1 leaves the bar
		// untouched.
		float gotoTopSpeed = charTopSpeed * carTopSpeed;
		float gotoAcceleration = charMaxAcceleration * carMaxAcceleration;
		float gotoTurnRadius = charTurnRadius * carTurnRadius;

		// The bars start from the car's base so that only the character's change is animated.
		topSpeedBar.SetFloat ("_value", carTopSpeed);
		accelerationBar.SetFloat ("_value", carMaxAcceleration);
		turnRadiusBar.SetFloat ("_value", carTurnRadius);

		currentShaderValue = 0;

		// currentShaderValue rises by 0.5 per second over about 2.2 s. A rising bar is set to base
		// + currentShaderValue until it reaches or passes the goal and then stops updating; a
		// falling bar uses base − currentShaderValue the same way. With base 0.6 and goal 0.66 the
		// bar stops after about 0.12 s.
		while(currentShaderValue <= 1.1f)
		{
			if(gotoTopSpeed > carTopSpeed)
			{
				if(topSpeedBar.GetFloat("_value") < gotoTopSpeed)
					topSpeedBar.SetFloat("_value", carTopSpeed + currentShaderValue);
			}
			else if(gotoTopSpeed < carTopSpeed)
			{
				if(topSpeedBar.GetFloat("_value") > gotoTopSpeed)
					topSpeedBar.SetFloat("_value", carTopSpeed - currentShaderValue);
			}

			if(gotoAcceleration > carMaxAcceleration)
			{
				if(accelerationBar.GetFloat("_value") < gotoAcceleration)
					accelerationBar.SetFloat("_value", carMaxAcceleration + currentShaderValue);
			}
			else if(gotoAcceleration < carMaxAcceleration)
			{
				if(accelerationBar.GetFloat("_value") > gotoAcceleration)
					accelerationBar.SetFloat("_value", carMaxAcceleration - currentShaderValue);
			}

			if(gotoTurnRadius > carTurnRadius)
			{
				if(turnRadiusBar.GetFloat("_value") < gotoTurnRadius)
					turnRadiusBar.SetFloat("_value", carTurnRadius + currentShaderValue);
			}
			else if(gotoTurnRadius < carTurnRadius)
			{
				if(turnRadiusBar.GetFloat("_value") > gotoTurnRadius)
					turnRadiusBar.SetFloat("_value", carTurnRadius - currentShaderValue);
			}
			currentShaderValue += Time.deltaTime * .5f;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Slides the given box back to selectedBoxOriginalPosition and hides its stats. For -1,
	/// meaning nothing is in front, only one frame is waited.
	/// </summary>
	public IEnumerator PushDeselectedBoxBack(int boxNumber)
	{
		StopCoroutine("CarWiggleInBox");
		pushDeselectedBoxBackRunning = true;

		if(boxNumber != -1)
		{
			Vector3 tempEulerAngles = CarBoxes[boxNumber].transform.localEulerAngles;
			Rigidbody body = CarBoxes[boxNumber].GetComponentInChildren<Rigidbody>();
			// Zeroing the car body's velocity ends any wiggle bounce before the box starts moving.
			body.transform.GetChild(0).GetComponent<Rigidbody>().velocity = Vector3.zero;
			// The factor 0.06 grows 60% per step; step 7 uses 0.06 × 1.6^6 ≈ 1.01, which snaps the
			// box home and ends the loop.
			float lerpNumber = 0.06f;
			while(CarBoxes[boxNumber].transform.localPosition != selectedBoxOriginalPosition)
			{
				CarBoxes[boxNumber].transform.localPosition = 	Vector3.Lerp (CarBoxes [boxNumber].transform.localPosition, selectedBoxOriginalPosition, lerpNumber);
				tempEulerAngles.x = 							Mathf.Lerp(tempEulerAngles.x, originalBoxRotation.x, lerpNumber);
				tempEulerAngles.y = 							Mathf.Lerp(tempEulerAngles.y, originalBoxRotation.y, lerpNumber);
				tempEulerAngles.z = 							Mathf.Lerp(tempEulerAngles.z, originalBoxRotation.z, lerpNumber);
				CarBoxes[boxNumber].transform.localEulerAngles = tempEulerAngles;
				lerpNumber += lerpNumber * 0.6f;
				yield return new WaitForSeconds(0.03f);
			}
		}
		else
		{
			yield return null;
		}

		currentShaderValue = 0;

		ToggleCarStats(false, boxNumber);

		// Cleared last, so OnBringBoxForward accepts a new box only after these stats are hidden.
		pushDeselectedBoxBackRunning = false;
	}

	//function used to Zoom In on Car box
	public void ZoomInOnCarBox(int boxNumber)
	{
		// The wiggle stops even when the zoom below is refused. Zooming needs the box already in
		// front, its move finished, no transition, no zoom already open and car selection as the
		// section.
		StopCoroutine("CarWiggleInBox");
		if(selectedCarBoxIndex == boxNumber && bringCarBoxForwardRunning == false && !cameraInTransition && !zoomedInBox
			&& currentSection == sections.carSelection)
		{
			backImage.gameObject.SetActive(false);
			DialogManager.instance.staticCanvasTextCar.transform.parent.gameObject.SetActive(true);
			DialogManager.instance.ShowDialog("CarSelectedDialog", DialogManager.CanvasType.staticCanvas);
			DialogManager.instance.ShowDialog("CarSelectedDialog", DialogManager.CanvasType.staticCanvas);
			DialogManager.instance.ShowDialog("CarZoomedInDialog", DialogManager.CanvasType.staticCanvas);
			StartCoroutine(ZoomInOnCarBox(CarBoxes[boxNumber]));
		
		}
	}

	/// <summary>
	/// Moves the box to zoomedInBoxTransform's local position and world Euler angles with the same
	/// 0.06 factor and 60% growth as the push-back, then starts SpinCar. The box needs a direct
	/// child named "Car".
	/// </summary>
	private IEnumerator ZoomInOnCarBox(GameObject carBox)
	{
		GameObject car = carBox.transform.FindChild("Car").gameObject;
		Quaternion originalCarRotation = car.transform.rotation;

		// Car and starting rotation travel as one object array because a coroutine started by name
		// takes a single argument.
		object[] spinCarParameters = new object[] { car, originalCarRotation };

		// cameraInTransition is set although the camera stays put, so OnMoveCamera and the other
		// zoom handlers refuse input during this box move.
		cameraInTransition = true;
		Vector3 tempEulerAngles = carBox.transform.localEulerAngles;
		float lerpNumber = 0.06f;
		while(carBox.transform.localPosition != zoomedInBoxTransform.localPosition)
		{
			carBox.transform.localPosition = 				Vector3.Lerp (carBox.transform.localPosition, zoomedInBoxTransform.localPosition, lerpNumber);
			tempEulerAngles.x = 							Mathf.Lerp(tempEulerAngles.x, zoomedInBoxTransform.eulerAngles.x, lerpNumber);
			tempEulerAngles.y = 							Mathf.Lerp(tempEulerAngles.y, zoomedInBoxTransform.eulerAngles.y, lerpNumber);
			tempEulerAngles.z = 							Mathf.Lerp(tempEulerAngles.z, zoomedInBoxTransform.eulerAngles.z, lerpNumber);
			carBox.transform.localEulerAngles = 			tempEulerAngles;
			lerpNumber += lerpNumber * 0.6f;
			yield return new WaitForSeconds(0.03f);
		}
		cameraInTransition = false;
		zoomedInBox = true;
		StartCoroutine("SpinCar", spinCarParameters);
	}

	// function used within unity editor to Zoom Out of Car box
	public void ZoomOutOfCarBox(int boxNumber)
	{
		// Accepted only for the zoomed box, in car selection, with no move running; the back
		// button returns and the car canvas is hidden before the box slides back.
		if(zoomedInBox && boxNumber == selectedCarBoxIndex && !cameraInTransition
			&& currentSection == sections.carSelection)
		{
			backImage.gameObject.SetActive(true);
			DialogManager.instance.staticCanvasTextCar.transform.parent.gameObject.SetActive(false);
			StartCoroutine(ZoomOutOfCarBox(CarBoxes[boxNumber]));
		}

	}

	private IEnumerator ZoomOutOfCarBox(GameObject carBox)
	{
		cameraInTransition = true;
		Vector3 tempEulerAngles = carBox.transform.localEulerAngles;
		float lerpNumber = 0.06f;
		while(carBox.transform.localPosition != selectedCarBoxPosition)
		{
			carBox.transform.localPosition = 				Vector3.Lerp (carBox.transform.localPosition, selectedCarBoxPosition, lerpNumber);
			tempEulerAngles.x = 							Mathf.Lerp(tempEulerAngles.x, selectedCarBoxRotation.x, lerpNumber);
			tempEulerAngles.y = 							Mathf.Lerp(tempEulerAngles.y, selectedCarBoxRotation.y, lerpNumber);
			tempEulerAngles.z = 							Mathf.Lerp(tempEulerAngles.z, selectedCarBoxRotation.z, lerpNumber);
			carBox.transform.localEulerAngles = 			tempEulerAngles;
			lerpNumber += lerpNumber * 0.6f;
			yield return new WaitForSeconds(0.03f);
		}
		// Clearing zoomedInBox ends SpinCar's loop, which then restores the car's starting
		// rotation.
		zoomedInBox = false;
		cameraInTransition = false;
	}

	//spins car in box when zoomed In
	private IEnumerator SpinCar(object[] parameters)
	{
		// Turns the car 0.6 degrees about its own up axis every 0.03 s, about 20 degrees per
		// second, for as long as zoomedInBox holds.
		GameObject car = (GameObject)parameters [0];
		Quaternion originalRotation = (Quaternion)parameters [1];

		while (zoomedInBox) {
			car.transform.Rotate(0.0f, 0.6f, 0.0f);
			yield return new WaitForSeconds(0.03f);
		}
		car.transform.rotation = originalRotation;
	}
	
	/// <summary>
	/// Hides the prompt and asks AdsManager for a rewarded ad of the Turbo type with an amount of
	/// 1.
	/// </summary>
	public void ShowRewardedVideo()
	{
		videoRewardTurbo.SetActive (false);
		Debug.Log ("ShowRewardedVideo");

		Singleton<AdsManager>.Instance.ShowRewardedAd(AdsManager.EAdsRewardTypes.Turbo, 1);
	}

	/// <summary>
	/// Starts a 3-lap race on the current track after filling the AI slots with distinct random
	/// cars and characters, saving tournament progress first. The characterZoom branch of
	/// OnMoveCamera and BuyCharacter run the same sequence.
	/// </summary>
	public void ContinueWithStartGame()
	{
		videoRewardTurbo.SetActive(false);

		Singleton<GameplayManager>.Instance.SetAmountOfLaps(3);
		RandomizeAICar();
		RandomizeAICharacter();

		if(Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Tournament)
		{
			Singleton<GameplayManager>.Instance.arcadeMode.SaveProgress();
		}

		Singleton<GameplayManager>.Instance.StartGame((int)Singleton<GameplayManager>.Instance.CurrentTrack);
	}

	/// <summary>
	/// Takes the section names "Next", "Back", "Mode", "Main Menu", "Settings" and "Credits". All
	/// navigation buttons are hidden first and each branch shows the ones its destination needs;
	/// branches are tried in order and the first match wins.
	/// </summary>
	public void OnMoveCamera(string section)
	{
		if(cameraInTransition)
			return;

		toMainMenuImage.gameObject.SetActive(false);
		nextImage.gameObject.SetActive(false);
		backImage.gameObject.SetActive(false);
		startGame.gameObject.SetActive(false);
		SoundManager.instance.StopTypingSound();
		SoundManager.instance.PlayMenuSelectSound ();

		// Next from car selection, or Back from character selection. With an owned car, a
		// tournament goes to character selection on Next and car selection on Back, having no
		// track step; other modes go to track selection. An unowned car opens the buy screen.
		if(((section == "Next" && currentSection == sections.carSelection) || (section == "Back" && currentSection == sections.characterSelection)))
		{

			toMainMenuImage.gameObject.SetActive(true);
			nextImage.gameObject.SetActive(true);
			backImage.gameObject.SetActive(true);
			if(Singleton<GlobalManager>.Instance.GetIsCarAvailable(selectedCarBoxIndex))
			{
				if(Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Tournament)
				{
					if(section == "Next")
					{
						nextImage.gameObject.SetActive(false);
						characterContainer.SetActive(true);
						StartCoroutine(MoveCameraTo(characterSelectionCameraTransform, sections.characterSelection));
					}
					if(section == "Back")
					{
						StartCoroutine(MoveCameraTo(carSelectionCameraTransform, sections.carSelection));
					}
				}
				else
				{
					StartCoroutine(MoveCameraTo(trackSelectionCameraTransform, sections.trackSelection));
					if(section == "Next")
					{
						SoundManager.instance.PlayHornSound (selectedCarBoxIndex);
					}
				}
			}
			else
			{
				Debug.Log("Car not bought yet");
				toMainMenuImage.gameObject.SetActive(false);
				nextImage.gameObject.SetActive(false);
				backImage.gameObject.SetActive(false);
				buyScreen.SetActive(true);
				// The buy screen shows the car's name, the coin balance and its price from
				// GlobalManager.CarsCost; BuyCar then buys the same selectedCarBoxIndex.
				purchasableItemTitle.GetComponent<Text>().text = Singleton<GameplayManager>.Instance.carNames[selectedCarBoxIndex];
				currentCoins.GetComponent<Text>().text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.CurrentCoins ,((int)Singleton<GlobalManager>.Instance.GetCoins()));
				carBuyButton.GetComponentInChildren<Text>().text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.Buy, (int)GlobalManager.CarsCost[selectedCarBoxIndex]);
				carBuyButton.SetActive(true);
			}
		}
		else if(((section == "Next" && currentSection == sections.modeSelection) || (section == "Back" && currentSection == sections.trackSelection)))
		{
			// Next from mode selection and Back from track selection both land on car selection;
			// coming back from tracks replays the front box's stat bars and returns the map to its
			// first entry.
			if(section == "Back")
			{
				nextImage.gameObject.SetActive(true);
				StartCoroutine (ShowStatsOnBoxAnimation (CarBoxes [selectedCarBoxIndex]));
				mapLockedInfo.SetActive(false);
				ManageMap.instance.ResetMapToFirst();
			}
			toMainMenuImage.gameObject.SetActive(true);
			backImage.gameObject.SetActive(true);
			// The AI count is set to 3 whenever car selection is entered along this path.
			Singleton<GameplayManager>.Instance.SetAmountOfAIs(3);
			characterContainer.SetActive(false);
			
			StartCoroutine(MoveCameraTo(carSelectionCameraTransform, sections.carSelection));
		}
		else if(((section == "Next" && currentSection == sections.trackSelection)))
		{

			// Next from track selection moves on only when the map shown is unlocked; otherwise
			// the buttons come back and the camera stays.
			if(!Singleton<GlobalManager>.Instance.GetIsTrackAvailable(ManageMap.instance.currentMapIndex))
			{
				toMainMenuImage.gameObject.SetActive(true);
				nextImage.gameObject.SetActive(true);
				backImage.gameObject.SetActive(true);
			}
			else
			{
				characterContainer.SetActive(true);
				toMainMenuImage.gameObject.SetActive(true);
				nextImage.gameObject.SetActive(false);
				backImage.gameObject.SetActive(true);
				StartCoroutine(MoveCameraTo(characterSelectionCameraTransform, sections.characterSelection));
			}
		}
		else if(((section == "Next" && currentSection == sections.characterZoom)))
		{
			// Next while zoomed on a character: an owned character starts the race, unless a
			// rewarded ad is ready, in which case the video prompt is shown instead and the back
			// button hidden.
			if(Singleton<GlobalManager>.Instance.GetIsCharacterAvailable(currentCharacter))
			{
				if(Singleton<AdsManager>.Instance.HasRewardedAd())
				{
					backImage.gameObject.SetActive(false);
					videoRewardTurbo.SetActive(true);
				}
				else
				{
					Singleton<GameplayManager>.Instance.SetAmountOfLaps(3);
					RandomizeAICar();
					RandomizeAICharacter();

					if(Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Tournament)
					{
						Singleton<GameplayManager>.Instance.arcadeMode.SaveProgress();
					}

					Singleton<GameplayManager>.Instance.StartGame((int)Singleton<GameplayManager>.Instance.CurrentTrack);
				}
			}
			else
			{
				// Unowned character: the buy screen shows the balance, the price from
				// GlobalManager.CharactersCost and the name; BuyCharacter buys currentCharacter.
				toMainMenuImage.gameObject.SetActive(false);
				nextImage.gameObject.SetActive(false);
				backImage.gameObject.SetActive(false);
				buyScreen.SetActive(true);
				currentCoins.GetComponent<Text>().text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.CurrentCoins ,((int)Singleton<GlobalManager>.Instance.GetCoins()));
				characterBuyButton.GetComponentInChildren<Text>().text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.Buy, (int)GlobalManager.CharactersCost[currentCharacter]);
				purchasableItemTitle.GetComponent<Text>().text = Singleton<GameplayManager>.Instance.characterNames[currentCharacter];
				characterBuyButton.SetActive(true);
			}
		}
		else if((section == "Mode" || (section == "Back" && currentSection == sections.carSelection))  && !tounamentOptions.activeSelf) 
		{
			// Mode, or Back from car selection, while the tournament panel is closed: goes to mode
			// selection and turns highlight flashing on.
			if(section == "Back" && currentSection == sections.carSelection)
			{
				nextImage.gameObject.SetActive(true);
			}
			flashBaseHighlight = true;
			// deselectedBox is passed before it is reset to -1, so the box in front still slides
			// home.
			StartCoroutine (PushDeselectedBoxBack (deselectedBox));
			toMainMenuImage.gameObject.SetActive(true);
			deselectedBox = -1;
			GameModeObjects.SetActive(true);
			StartCoroutine(MoveCameraTo(modeSelectionCameraTransform, sections.modeSelection));
		}
		else if((section == "Main Menu" || (section == "Back" && currentSection == sections.modeSelection)))
		{
			// Main Menu, or Back from mode selection: resets credits and the map, slides any box
			// home, stops flashing and hides every highlight, the characters and the mode scenery.
			CreditsHandler.instance.Reset();

			StartCoroutine (PushDeselectedBoxBack (deselectedBox));
			deselectedBox = -1;
			// Clearing the flag lets any FlashHighlight loop end after its current half-second
			// wait.
			flashBaseHighlight = false;
			gumballLogoSign.SetActive (true);
			highlight1v1.SetActive (false);
			highlightArena.SetActive (false);
			highlightElimination.SetActive (false);
			highlightNormal.SetActive (false);
			highlightTournament.SetActive (false);
			characterContainer.SetActive (false);
			mapLockedInfo.SetActive(false);
			ManageMap.instance.ResetMapToFirst();
			GameModeObjects.SetActive (false);
			StartCoroutine(MoveCameraTo(mainMenuCameraTransform, sections.mainMenu));
		}
		else if(section == "Settings")
		{
			toMainMenuImage.gameObject.SetActive(true);
			StartCoroutine(MoveCameraTo(settingsCameraTransform, sections.settings));
		}
		else if(section == "Credits")
		{
			toMainMenuImage.gameObject.SetActive(true);
			StartCoroutine(MoveCameraTo(creditsCameraTransform, sections.credits));
		}

	}

	/// <summary>
	/// Rewrites the coin label from GlobalManager's balance through the localized CurrentCoins
	/// text.
	/// </summary>
	public void UpdateCurrentCoins()
	{
		currentCoins.GetComponent<Text>().text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.CurrentCoins ,((int)Singleton<GlobalManager>.Instance.GetCoins()));
	}

	/// <summary>
	/// Eases the rig to the target anchor with a factor that starts at 0.04 and grows 20% per step,
	/// then shows the section's dialog and runs section-specific arrival steps.
	/// </summary>
	private IEnumerator MoveCameraTo(Transform targetTransform, sections _currentSection)
	{
		// Written before moving so that input guards already see the destination during the
		// flight.
		currentSection = _currentSection;

		cameraInTransition = true;
		float lerpNumber = 0.04f;

		Vector3 cameraHeleprTempPos = cameraHelper.transform.position;

		DialogManager.instance.staticCanvasTextCar.transform.parent.gameObject.SetActive(false);
		DialogManager.instance.staticCanvasText.transform.parent.gameObject.SetActive(false);
		DialogManager.instance.dynamicCanvasText.transform.parent.gameObject.SetActive(false);

		// The loop ends once the helper's position matches the target; because Lerp clamps at 1,
		// the growing factor makes the landing exact.
		while(cameraHelper.transform.position != targetTransform.position)
		{
			// Settings and main-menu moves ease one axis at 0.4× and rotation at 0.3×, so the rig
			// travels on a curve. A 0.4× axis reaches a factor of 1 once lerpNumber reaches 2.5,
			// at about step 24 (0.04 × 1.2^23 ≈ 2.65).
			if(targetTransform == settingsCameraTransform)
			{
				cameraHeleprTempPos.x = 							Mathf.Lerp (cameraHeleprTempPos.x, targetTransform.position.x, lerpNumber);
				cameraHeleprTempPos.z = 							Mathf.Lerp (cameraHeleprTempPos.z, targetTransform.position.z, lerpNumber * 0.4f);
				cameraHeleprTempPos.y = 							Mathf.Lerp (cameraHeleprTempPos.y, targetTransform.position.y, lerpNumber);
				cameraHelper.transform.position = 					cameraHeleprTempPos;
				cameraHelper.transform.rotation = 					Quaternion.Lerp (cameraHelper.transform.rotation, targetTransform.rotation, lerpNumber * 0.3f);
			}
			else if(targetTransform == mainMenuCameraTransform)
			{
				cameraHeleprTempPos.x = 							Mathf.Lerp (cameraHeleprTempPos.x, targetTransform.position.x, lerpNumber * 0.4f);
				cameraHeleprTempPos.z = 							Mathf.Lerp (cameraHeleprTempPos.z, targetTransform.position.z, lerpNumber);
				cameraHeleprTempPos.y = 							Mathf.Lerp (cameraHeleprTempPos.y, targetTransform.position.y, lerpNumber);
				cameraHelper.transform.position = 					cameraHeleprTempPos;
				cameraHelper.transform.rotation = 					Quaternion.Lerp (cameraHelper.transform.rotation, targetTransform.rotation, lerpNumber * 0.3f);
			}
			else
			{
				cameraHelper.transform.position = 					Vector3.Lerp (cameraHelper.transform.position, targetTransform.position, lerpNumber);
				cameraHelper.transform.rotation = 					Quaternion.Lerp (cameraHelper.transform.rotation, targetTransform.rotation, lerpNumber);
			}

			Camera.main.transform.localPosition = 				Vector3.Lerp(Camera.main.transform.localPosition, Vector3.zero, lerpNumber);
			Camera.main.transform.localRotation = 				Quaternion.Lerp(Camera.main.transform.localRotation, Quaternion.identity, lerpNumber);
			lerpNumber += lerpNumber * 0.2f;
			yield return new WaitForSeconds(0.03f);
		}
		// Dialogs and animator triggers wait until the camera has arrived, since the dialog
		// canvases were hidden at the start of the move.
		ShowDialog();
		if(_currentSection == sections.modeSelection)
		{
			Larry.GetComponent<Animator>().SetTrigger("GameMode");
			larryFace.GetComponent<Animator>().SetTrigger("GameMode");
			gumballLogoSign.SetActive (false);
		}
		else if(_currentSection == sections.credits)
		{
			CreditsHandler.instance.ScrollDownHelper();
		}
		// Tells CameraMenuEffect when the camera arrived.
		CameraMenuEffect.instance.startTime = Time.time;
		cameraInTransition = false;
	}

	/// <summary>
	/// Clears all three dialog texts and shows the dialog for a selection screen; main menu,
	/// credits and settings get none, and car selection uses the car canvas in place of the plain
	/// static one.
	/// </summary>
	void ShowDialog()
	{
		if(currentSection != sections.mainMenu 
			&& currentSection != sections.credits && currentSection != sections.settings)
		{
			DialogManager.instance.staticCanvasTextCar.text = string.Empty;
			DialogManager.instance.staticCanvasText.text = string.Empty;
			DialogManager.instance.dynamicCanvasText.text = string.Empty;
			DialogManager.instance.staticCanvasText.transform.parent.gameObject.SetActive(true);
			if(currentSection == sections.carSelection)
			{
				DialogManager.instance.staticCanvasText.transform.parent.gameObject.SetActive(false);
				DialogManager.instance.staticCanvasTextCar.transform.parent.gameObject.SetActive(true);
				DialogManager.instance.ShowDialog("CarDialog", DialogManager.CanvasType.staticCanvas);
			}
			else if(currentSection == sections.characterSelection)
			{
				DialogManager.instance.ShowDialog("CharacterDialog", DialogManager.CanvasType.staticCanvas);
			}
			else if(currentSection == sections.modeSelection)
			{
				DialogManager.instance.ShowDialog("GameModeDialog", DialogManager.CanvasType.staticCanvas);
			}
			else if(currentSection == sections.trackSelection)
			{
				DialogManager.instance.ShowDialog("TrackDialog", DialogManager.CanvasType.staticCanvas);
			}
		}
	}

	/// <summary>
	/// Fills AI slots 1 and up with cars that differ from the player's car,
	/// GameplayManager.Cars[0], and from each other.
	/// </summary>
	private void RandomizeAICar()
	{

		alreadyUsedCars = new int[Singleton<GameplayManager>.Instance.GetAmountOfPlayers()];

		print(Singleton<GameplayManager>.Instance.GetAmountOfPlayers());

		alreadyUsedCars[0] = (int)Singleton<GameplayManager>.Instance.Cars[0];

		for(int j = 1; j < Singleton<GameplayManager>.Instance.AmountOfPlayers; j++)
		{
			// Random.Range with int bounds excludes the upper bound, so cars 0 to 9 are drawn, and
			// CarBoxes needs at least ten entries for the modifier lookup.
			int rand = Random.Range(0, 10);
			bool usedBefore = false;

			// The scan covers only the slots already filled, the player's and the earlier AIs'.
			for(int h = 0; h < j; h ++)
			{
				if(rand == alreadyUsedCars[h])
				{
					usedBefore = true;
					// j-- cancels the loop's j++, so the same slot is drawn again. Example: player
					// car 4, an AI draws 4, retries, draws 7, and 7 fills slot 1. Retrying can end
					// only while the players number no more than the ten cars.
					j--;
					break;
				}
			}
			if(usedBefore == false)
			{
				alreadyUsedCars[j] = rand;
				Singleton<GameplayManager>.Instance.SetCar(rand, GameplayManager.EPlayerType.AI, j);
				Singleton<GameplayManager>.Instance.SetCarModifiers(j, CarBoxes[rand].GetComponent<CarModifiers>());

			}
		}
	}

	private void RandomizeAICharacter()
	{
		// Same scheme as RandomizeAICar, with the player's character from
		// GameplayManager.Characters[0] in slot 0.
		alreadyUsedCharacters = new int[Singleton<GameplayManager>.Instance.GetAmountOfPlayers()];

		alreadyUsedCharacters[0] = (int)Singleton<GameplayManager>.Instance.Characters[0];

		for(int j = 1; j < Singleton<GameplayManager>.Instance.AmountOfPlayers; j++)
		{
			// Draws from the eight menu characters, 0 to 7.
			int rand = Random.Range(0, 8);
			bool usedBefore = false;

			// As with cars, only the slots already filled count as taken.
			for(int h = 0; h < j; h ++)
			{
				if(rand == alreadyUsedCharacters[h])
				{
					usedBefore = true;
					// Same retry as for cars; with eight characters, at most eight players can be
					// filled.
					j--;
					break;
				}
			}
			if(usedBefore == false)
			{
				alreadyUsedCharacters[j] = rand;
				Singleton<GameplayManager>.Instance.SetCharacter (rand, GameplayManager.EPlayerType.AI, j);
				Singleton<GameplayManager>.Instance.SetCharModifiers (j, Characters [rand].GetComponent<CharModifiers> ());
			}
		}
	}

	public void Tournament()
	{
		// Selects tournament mode when the timer allows. A saved level other than 0 opens the
		// new-or-continue panel; level 0 goes to NewTournament, which then only clears progress
		// because the panel is closed. When locked, the dialog shows the time left.
		if(Singleton<GameplayManager>.Instance.tournamentTime.CanPlayTournament())
		{
			SoundManager.instance.PlaySpringSound ();
			DialogManager.instance.ShowDialog("TournamentDialog", DialogManager.CanvasType.staticCanvas);
			// Stopped by name before restarting so that only one highlight flashes at a time.
			StopCoroutine("FlashHighlight");
			StartCoroutine("FlashHighlight", highlightTournament);
			nextImage.gameObject.SetActive(true);
			Singleton<GameplayManager>.Instance.SetGameMode((int)GameplayManager.EGameMode.Tournament);
			if(Singleton<GameplayManager>.Instance.arcadeMode.GetLevel() != 0)
			{
				tounamentOptions.SetActive(true);
			}
			else
			{
				NewTournament();
			}
		}
		else
		{
			DialogManager.instance.ShowDialogSpecial("TournamentDialogNO", DialogManager.CanvasType.staticCanvas, Singleton<GameplayManager>.Instance.tournamentTime.GetTimeLeft());
		}
	
	}

	public void CancelTournoment()
	{
		tounamentOptions.SetActive(false);
	}

	/// <summary>
	/// Clears arcade progress. When called from the open panel it also moves on to car selection,
	/// because the "Next" from mode selection branch of OnMoveCamera does not check the panel.
	/// </summary>
	public void NewTournament()
	{
		Singleton<GameplayManager>.Instance.arcadeMode.ResetProgress();
		if(tounamentOptions.activeSelf)
		{
			OnMoveCamera("Next");
		}
		tounamentOptions.SetActive(false);
	}

	/// <summary>
	/// Loads the saved tournament, fills the AI slots and starts at the track index given by
	/// arcadeMode.GetLevel(), bypassing car and character selection.
	/// </summary>
	public void ContinueTournament()
	{
		nextImage.gameObject.SetActive(false);
		toMainMenuImage.gameObject.SetActive(false);
		tounamentOptions.SetActive(false);
		Singleton<GameplayManager>.Instance.LoadTournamentMode();
		RandomizeAICar();
		RandomizeAICharacter();
		Singleton<GameplayManager>.Instance.StartGame(Singleton<GameplayManager>.Instance.arcadeMode.GetLevel());
		Debug.Log("You already have a game set, read Todo");
	}

	/// <summary>
	/// Each mode button follows one pattern: a dialog, a flashing highlight, the Next button, the
	/// mode stored in GameplayManager and a spring sound.
	/// </summary>
	public void OneOnOne()
	{
		DialogManager.instance.ShowDialog("1v1Dialog", DialogManager.CanvasType.staticCanvas);
		StopCoroutine("FlashHighlight");
		StartCoroutine("FlashHighlight", highlight1v1);
		nextImage.gameObject.SetActive(true);
		Singleton<GameplayManager>.Instance.SetGameMode((int)GameplayManager.EGameMode.VersusRace);
		SoundManager.instance.PlaySpringSound ();
	}

	public void Elimination()
	{
		DialogManager.instance.ShowDialog("TimeTrialDialog", DialogManager.CanvasType.staticCanvas);
		StopCoroutine("FlashHighlight");
		StartCoroutine("FlashHighlight", highlightElimination);
		nextImage.gameObject.SetActive(true);
		Singleton<GameplayManager>.Instance.SetGameMode((int)GameplayManager.EGameMode.Elimination);
		SoundManager.instance.PlaySpringSound ();
	}

	public void Practice()
	{
		DialogManager.instance.ShowDialog("NormalRaceDialog", DialogManager.CanvasType.staticCanvas);
		StopCoroutine("FlashHighlight");
		StartCoroutine("FlashHighlight", highlightTournament);
		nextImage.gameObject.SetActive(true);
		Singleton<GameplayManager>.Instance.SetGameMode((int)GameplayManager.EGameMode.Practice);
		SoundManager.instance.PlaySpringSound ();
	}

	public void TimeTrial()
	{
		DialogManager.instance.ShowDialog("TimeTrialDialog", DialogManager.CanvasType.staticCanvas);
		StopCoroutine("FlashHighlight");
		StartCoroutine("FlashHighlight", highlightElimination);
		nextImage.gameObject.SetActive(true);
		Singleton<GameplayManager>.Instance.SetGameMode((int)GameplayManager.EGameMode.TimeTrial);
		SoundManager.instance.PlaySpringSound ();
	}

	public void Demolition()
	{
		DialogManager.instance.ShowDialog("ArenaDialog", DialogManager.CanvasType.staticCanvas);
		StopCoroutine("FlashHighlight");
		StartCoroutine("FlashHighlight", highlightArena);
		nextImage.gameObject.SetActive(true);
		Singleton<GameplayManager>.Instance.SetGameMode((int)GameplayManager.EGameMode.Arena);
		SoundManager.instance.PlaySpringSound ();
	}

	public void NormalRace()
	{
		DialogManager.instance.ShowDialog("NormalRaceDialog", DialogManager.CanvasType.staticCanvas);
		StopCoroutine("FlashHighlight");
		StartCoroutine("FlashHighlight", highlightNormal);
		nextImage.gameObject.SetActive(true);
		Singleton<GameplayManager>.Instance.SetGameMode((int)GameplayManager.EGameMode.NormalRace);
		SoundManager.instance.PlaySpringSound ();
	}

	/// <summary>
	/// Hides all five highlights, then blinks the given one half a second on and half off while
	/// flashBaseHighlight holds.
	/// </summary>
	private IEnumerator FlashHighlight(GameObject highlightObject)
	{
		highlight1v1.SetActive(false);
		highlightArena.SetActive(false);
		highlightElimination.SetActive(false);
		highlightNormal.SetActive(false);
		highlightTournament.SetActive(false);
		while(flashBaseHighlight)
		{
			highlightObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			highlightObject.SetActive(false);
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Only 150, 300, 600 and 1200 start a purchase; any other amount just refreshes the label. The
	/// label is read right after the request, so it shows whatever balance GlobalManager holds at
	/// that moment.
	/// </summary>
	public void BuyCoins(int amount)
	{
		if(amount == 150)
		{
			iapManager.BuyConsumable(IAPManager.ECoinPurchasing.Coins150);
		}

		if(amount == 300)
		{
			iapManager.BuyConsumable(IAPManager.ECoinPurchasing.Coins300);
		}

		if(amount == 600)
		{
			iapManager.BuyConsumable(IAPManager.ECoinPurchasing.Coins600);
		}

		if(amount == 1200)
		{
			iapManager.BuyConsumable(IAPManager.ECoinPurchasing.Coins1200);
		}

		currentCoins.GetComponent<Text>().text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.CurrentCoins ,((int)Singleton<GlobalManager>.Instance.GetCoins()));
	}

	/// <summary>
	/// On success the lock icon goes, the buy screen closes and "Next" is issued again so the flow
	/// continues with the car now owned; on failure only a log line is written and the buy screen
	/// stays open.
	/// </summary>
	public void BuyCar()
	{
		if(Singleton<GlobalManager>.Instance.BuyCar(selectedCarBoxIndex))
		{
			Debug.Log("Bought car");
			carLocks[selectedCarBoxIndex].SetActive(false);
			currentCoins.GetComponent<Text>().text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.CurrentCoins ,((int)Singleton<GlobalManager>.Instance.GetCoins()));
			buyScreen.SetActive(false);
			OnMoveCamera("Next");
		}
		else
		{
			Debug.Log("Not enough coins to buy " + Singleton<GlobalManager>.Instance.GetCoins());
		}
	}

	/// <summary>
	/// On success logs an analytics event with the character's name through FlurryHandler, removes
	/// both locks and starts the race with the steps of ContinueWithStartGame, without the
	/// rewarded-video prompt.
	/// </summary>
	public void BuyCharacter()
	{
		if(Singleton<GlobalManager>.Instance.BuyCharacter(currentCharacter))
		{
			FlurryHandler.Instance.service.LogEvent(string.Format("Character {0} Bought", Singleton<GlobalManager>.Instance.GetCharacterName(currentCharacter)));

			Singleton<GameplayManager>.Instance.SetAmountOfLaps(3);
			RandomizeAICar();
			RandomizeAICharacter();

			if(Singleton<GameplayManager>.Instance.CurrentGameMode == GameplayManager.EGameMode.Tournament)
			{
				Singleton<GameplayManager>.Instance.arcadeMode.SaveProgress();
			}

			Debug.Log("Bought character");
			characterLocks[currentCharacter].SetActive(false);
			characterClickLocks[currentCharacter].SetActive(false);
			currentCoins.GetComponent<Text>().text = Singleton<LocalizationManager>.Instance.GetText(LocalizationManager.DialogName.CurrentCoins ,((int)Singleton<GlobalManager>.Instance.GetCoins()));
			buyScreen.SetActive(false);
			Singleton<GameplayManager>.Instance.StartGame((int)Singleton<GameplayManager>.Instance.CurrentTrack);
		}
		else
		{
			Debug.Log("Not enough coins to buy " + Singleton<GlobalManager>.Instance.GetCoins());
		}
	}

	/// <summary>
	/// Restores the three navigation buttons that OnMoveCamera hid when it opened the buy screen.
	/// </summary>
	public void CloseBuyScreen()
	{
		buyScreen.SetActive(false);
		toMainMenuImage.gameObject.SetActive(true);
		nextImage.gameObject.SetActive(true);
		backImage.gameObject.SetActive(true);
		if(currentSection == sections.characterZoom)
		{
			nextImage.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Forwards to GlobalManager; UnlockAll runs the three unlocks in turn.
	/// </summary>
	public void UnlockCars()
	{
		Singleton<GlobalManager>.Instance.UnlockAllCars();
	}

	public void UnlockTracks()
	{
		Singleton<GlobalManager>.Instance.UnlockAllTracks();
	}

	public void UnlockCharacters()
	{
		Singleton<GlobalManager>.Instance.UnlockAllCharacters();
	}

	public void UnlockAll()
	{
		Singleton<GlobalManager>.Instance.UnlockAllCars();
		Singleton<GlobalManager>.Instance.UnlockAllTracks();
		Singleton<GlobalManager>.Instance.UnlockAllCharacters();
	}

	public void ResetEverything()
	{
		Singleton<GlobalManager>.Instance.ResetAll ();
	}

	public void ResetTournament()
	{
		Singleton<GameplayManager>.Instance.tournamentTime.ResetTournament();
	}

	/// <summary>
	/// Flips the music flag, applies 0 dB or -80 dB to music_volume and stores the flag in
	/// PlayerPrefs as 1 or 0.
	/// </summary>
	public void ToggleMusic()
	{
		Debug.Log ("Toggle music");
		SoundManager.gMusicEnabled = !SoundManager.gMusicEnabled;
		if (SoundManager.gMusicEnabled) {
			_MUSIC.audioMixer.SetFloat ("music_volume", 0.0f);
		} else {
			_MUSIC.audioMixer.SetFloat ("music_volume", -80.0f);
		}
		PlayerPrefs.SetInt ("gumball_music_volume", SoundManager.gMusicEnabled ? 1 : 0);
	}

	/// <summary>
	/// Same as ToggleMusic for sound effects, using sfx_volume and its own PlayerPrefs key.
	/// </summary>
	public void ToggleSFX()
	{
		Debug.Log ("Toggle SFX");
		SoundManager.gSoundEnabled = !SoundManager.gSoundEnabled;
		if (SoundManager.gSoundEnabled) {
			_SFX.audioMixer.SetFloat ("sfx_volume", 0.0f);
		} else {
			_SFX.audioMixer.SetFloat ("sfx_volume", -80.0f);
		}
		PlayerPrefs.SetInt ("gumball_sfx_volume", SoundManager.gSoundEnabled ? 1 : 0);
	}
}

/*
 * Drives the race camera. It starts disabled behind an intro camera and is parented to a pivot
 * placed at the player car. After a four-second countdown it takes over the intro camera's pose,
 * then springs each LateUpdate toward a chase point behind the car. LateUpdate compares the mode
 * with the previous one and calls ResetCamera when they differ. Starting hands over to
 * SmoothFollow at once, and SmoothFollow switches to Ending once GameplayManager.raceFinished is
 * set, while Update separately plays a screen flash through a child sprite after StartFade.
 */
namespace BRIDAVEX
{
    using System.Collections;
    using UnityEngine;

    public class VehicleCameraController : MonoBehaviour
    {
        /// <summary>
        /// Flash states: None idles, while Update advances FadingIn and then FadingOut.
        /// </summary>
        public enum ECameraFadeState
        {
            None,
            FadingIn,
            FadingOut
        }

        public enum ECameraMode
        {
            Starting,
            SmoothFollow,
            Ending
        }
        private GameObject rotateObject;

        private Quaternion startRotation;
        private Quaternion endRotation;
        private bool canStartLerping;
        private float lerpValue;

        public CameraSmoothFollowSettings smoothFollowSettings = new CameraSmoothFollowSettings();
        public ECameraMode mode;
        /// <summary>
        /// Differs from the initial Starting mode, so the first LateUpdate sees a change and calls
        /// ResetCamera.
        /// </summary>
        private ECameraMode m_prevMode = ECameraMode.SmoothFollow;
        public Transform target;
        private Transform m_transform;
        private float startingRotationValue = 180;
        /// <summary>
        /// Seconds counted down in LateUpdate before the intro camera is replaced.
        /// </summary>
        private float timerAnimationCamera = 4;
        private Vector3 CameraStartPosition = new Vector3(0,0,0);
     private Vector3 newPosition = new Vector3(0,0,0);

        [Header("Distance Values")]
        public float wantedDistance = 5.0f;
        public float wantedHeight = 1.0f;
        [Header("Dampening Values")]
        public float dampening = 2.0f;
        public float zDampening = 5.0f;

        public Transform targetFixedPosition;

        GameObject StartCam;
        public Transform cameraTarget;

        /// <summary>
        /// ResetSmoothFollow returns early while target is still null.
        /// </summary>
        private void OnLevelWasLoaded()
        {
            mode = VehicleCameraController.ECameraMode.Starting;

            ResetCamera();
        }

        private void Start()
        {
            // Stays disabled until LateUpdate hands over from the intro camera.
            cam = GetComponent<Camera>();
            cam.enabled = false;
            StartCam = GameObject.Find("IntroCamera");

            m_transform = transform;
            // The first child must carry a SpriteRenderer; it starts as transparent black, so
            // nothing shows until StartFade.
            fadeSprite = m_transform.GetChild(0).GetComponent<SpriteRenderer>();
            fadeSprite.enabled = true;
            fadeSprite.color = spriteColorFaded;

            mode = VehicleCameraController.ECameraMode.Starting;
            // The scene must contain objects with these names, otherwise reading transform from
            // the null Find result throws.
            target = GameObject.Find("PlayerCar").transform;
            cameraTarget = GameObject.Find("CameraTarget").transform;

            // Subtracting a negative offset raises the camera by 0.5 units.
            transform.position -= new Vector3(0, -0.5f, 0);

            StartCoroutine(DelayAFrame(GameObject.Find("StartPositionsA").transform));

        }

        IEnumerator DelayAFrame(Transform startPos)
        {
            yield return new WaitForEndOfFrame();
            // For example, startPos at (10,0,0) with the car facing +z gives (10,3.78,2).
            CameraStartPosition = startPos.position + target.forward * 2 + Vector3.up * 3.78f;
            rotateObject = new GameObject("CameraStartRotateObject");
            rotateObject.transform.position = target.position;

            var eulerStart = startPos.rotation.eulerAngles;

            startRotation = Quaternion.Euler(eulerStart);
            // The end rotation is the start yaw turned half a turn.
            eulerStart.y -= 180;
            endRotation = Quaternion.Euler(eulerStart);

            rotateObject.transform.rotation = startRotation;
            // Parenting first means the camera then follows the pivot's rotation; the world
            // position is set afterwards.
            transform.parent = rotateObject.transform;
            transform.position = CameraStartPosition;

            transform.LookAt(target);

            yield return new WaitForSeconds(0.5f);
            canStartLerping = true;

        }

            private void OnEnable()
        {
            // OnEnable runs before Start, so target can still be null here.
            m_transform = GetComponent<Transform>();
            ResetCamera();
        }

        private void Update()
        {
            if (fadeState == ECameraFadeState.FadingIn)
            {
                FadeIn();
            }
            else if (fadeState == ECameraFadeState.FadingOut)
            {
                FadeOut();
            }
        }

        public void StartFade()
        {
            fadeState = ECameraFadeState.FadingIn;
        }

        private void FadeIn()
        {
            // At 3 per second and 60 fps each step is 0.05, so the fade completes in about 20
            // frames, going from transparent black to opaque white.
            fadeLerpValue += Time.deltaTime * 3.0f;
            if (fadeLerpValue > 1.0f)
            {
                fadeLerpValue = 1.0f;
                fadeState = ECameraFadeState.FadingOut;
            }
            fadeSprite.color = Color.Lerp(spriteColorFaded, spriteColorVisible, fadeLerpValue);
        }

        private void FadeOut()
        {
            fadeLerpValue -= Time.deltaTime * 3.0f;
            // The colour is applied before the clamp, but Color.Lerp clamps t, so a slightly
            // negative value still gives the faded colour.
            fadeSprite.color = Color.Lerp(spriteColorFaded, spriteColorVisible, fadeLerpValue);
            if (fadeLerpValue <= 0.0f)
            {
                fadeLerpValue = 0.0f;
                fadeState = ECameraFadeState.None;
            }
        }
        void LateUpdate()
            {
                if (timerAnimationCamera > 0)
                {
                    timerAnimationCamera -= Time.deltaTime;
                }
                else if (timerAnimationCamera <= 0 && StartCam != null)
                {
                    if (StartCam.activeInHierarchy)
                    {
                        cam.enabled = true;
                        if (StartCam != null)
                        {
                            transform.position = StartCam.transform.position;
                            // Adding five up-units tilts the view steeply upward; the smooth
                            // follow that runs afterwards pulls the camera toward the chase point.
                            transform.forward = (StartCam.transform.forward + Vector3.up * 5);
                            StartCam.SetActive(false);
                        }
                    }
                }

                // ResetCamera runs on the frame the mode changes, before that mode's routine.
                if (mode != m_prevMode)
                {
                    ResetCamera();
                    m_prevMode = mode;
                }

                switch (mode)
                {
                    case ECameraMode.Starting:
                        {
                            StartingSequence();
                            break;
                        }
                    case ECameraMode.SmoothFollow:
                        {
                            DoSmoothFollow();
                            break;
                        }
                    case ECameraMode.Ending:
                        {
                            EndingSequence();
                            break;
                        }
                }
            }

            private void StartingSequence()
            {
                // Starting therefore lasts a single frame.
                mode = VehicleCameraController.ECameraMode.SmoothFollow;
            }

            public void EndingSequence()
            {
                // Ending leaves the position alone and only turns the camera toward the car.
                transform.LookAt(target);
            }

            public void ResetCamera()
            {
                ResetSmoothFollow();
            }

            private void ResetSmoothFollow()
            {
                if (target == null)
                {
                    return;
                }

                // Records the car's position, a velocity of twice its forward vector, and its yaw.
                m_smoothLastPos = target.position;
                m_smoothVelocity = target.forward * 2;
                m_smoothTargetAngle = target.eulerAngles.y;
            }

            private void DoSmoothFollow()
            {


                newPosition.Set(cameraTarget.position.x, cameraTarget.position.y + wantedHeight, cameraTarget.position.z);
                // For example, cameraTarget at (0,1,0) with forward (0,0,1), height 1 and distance
                // 5 gives (0,2,-5).
                newPosition += -target.forward * wantedDistance;

                // Spring position
                m_transform.position = Vector3.Lerp(transform.position, newPosition, dampening * Time.deltaTime);


                transform.LookAt(cameraTarget);



                // Keeps the camera from sinking below y = 0.
                if (transform.position.y <= 0)
                    transform.position = new Vector3(transform.position.x, 0, transform.position.z);


        // Checked on every follow frame; once it is set, the next LateUpdate resets the camera and
        // runs Ending.
        if(GameplayManager.raceFinished){
          mode = ECameraMode.Ending;
        }
            }

            private float m_smoothTargetAngle;
            private Vector3 m_smoothLastPos = Vector3.zero;
            private Vector3 m_smoothVelocity = Vector3.zero;
            private float steerTimer;

            Camera cam;

            private ECameraFadeState fadeState;
            private SpriteRenderer fadeSprite;
            private Color spriteColorFaded = new Color(0, 0, 0, 0);
            private Color spriteColorVisible = new Color(1, 1, 1, 1);
            private float fadeLerpValue;
        }
}

using UnityEngine;

namespace BRIDAVEX
{
    /// <summary>
    /// The player's controls, written into the VehicleController on this car every frame.
    /// LevelCheck destroys it on AI cars and GameplayManager on the player's car at the finish.
    ///
    /// Keyboard: "Horizontal" steers, "Vertical" is throttle (negative brakes, then reverses),
    /// Space is the handbrake. Spins: I up, K down, J left, L right.
    /// Mobile: the car drives forward by itself; a finger dragged sideways from where it touched
    /// down steers (the Turning gesture, full lock at turnFullDistance pixels); a fast swipe
    /// (swipeDistance pixels within swipeTime seconds of touching down) spins the car in the
    /// swipe's direction instead. Tilt is read by VehicleDrifting for the drift.
    /// Until the countdown ends (GameplayManager.MatchStarted) the car is held with the handbrake,
    /// as CarAI does for the AI cars.
    /// </summary>
    public class VehicleStandardInput : MonoBehaviour
    {
        public enum VehicleSpinDirection
        {
            Up,
            Down,
            Left,
            Right
        }

        public enum VehicleControlType
        {
            Keyboard,
            Mobile
        }

        public enum VehicleGestureType
        {
            None,
            Turning
        }

        public enum VehicleTurningDirection
        {
            Left,
            Right
        }

        public VehicleControlType ControlType = VehicleControlType.Keyboard;
        public VehicleGestureType GestureType { get; private set; }
        public VehicleTurningDirection TurningDirection { get; private set; }

        [Header("Mobile")]
        public float turnDeadZone = 20f;
        public float turnFullDistance = 100f;
        public float swipeDistance = 200f;
        public float swipeTime = 0.25f;

        private VehicleController _vehicleController;
        private CarStatsManager _carStats;
        private VehicleSpinClass _spin;

        private Vector2 _touchStart;
        private float _touchStartTime;
        private bool _swiped;

        private void Awake()
        {
            _vehicleController = GetComponent<VehicleController>();
            _carStats = GetComponent<CarStatsManager>();
        }

        private void Update()
        {
            if (!Singleton<GameplayManager>.Instance.MatchStarted)
            {
                _vehicleController.throttleInput = 0f;
                _vehicleController.handbrakeInput = 1f;
                return;
            }

            if (ControlType == VehicleControlType.Mobile)
            {
                ReadTouch();
            }
            else
            {
                ReadKeyboard();
            }

            if (_spin != null)
            {
                _spin.Update();
            }
        }

        private void ReadKeyboard()
        {
            float steer = Input.GetAxis("Horizontal");

            _vehicleController.steerInput = steer;
            _vehicleController.throttleInput = Input.GetAxis("Vertical");
            _vehicleController.brakeInput = 0f;
            _vehicleController.handbrakeInput = Input.GetKey(KeyCode.Space) ? 1f : 0f;

            SetGesture(steer);

            if (Input.GetKeyDown(KeyCode.I))
                StartSpin(VehicleSpinDirection.Up);
            else if (Input.GetKeyDown(KeyCode.K))
                StartSpin(VehicleSpinDirection.Down);
            else if (Input.GetKeyDown(KeyCode.J))
                StartSpin(VehicleSpinDirection.Left);
            else if (Input.GetKeyDown(KeyCode.L))
                StartSpin(VehicleSpinDirection.Right);
        }

        private void ReadTouch()
        {
            float steer = 0f;

            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    _touchStart = touch.position;
                    _touchStartTime = Time.time;
                    _swiped = false;
                }

                Vector2 offset = touch.position - _touchStart;

                // One spin per touch; a touch that swiped does not steer until it is lifted.
                if (!_swiped && Time.time - _touchStartTime <= swipeTime && offset.magnitude >= swipeDistance)
                {
                    _swiped = true;
                    StartSpin(SwipeDirection(offset));
                }

                if (!_swiped && Mathf.Abs(offset.x) >= turnDeadZone)
                {
                    steer = Mathf.Clamp(offset.x / turnFullDistance, -1f, 1f);
                }
            }

            _vehicleController.steerInput = steer;
            _vehicleController.throttleInput = 1f;
            _vehicleController.brakeInput = 0f;
            _vehicleController.handbrakeInput = 0f;

            SetGesture(steer);
        }

        private void SetGesture(float steer)
        {
            if (steer == 0f)
            {
                GestureType = VehicleGestureType.None;
                return;
            }
            GestureType = VehicleGestureType.Turning;
            TurningDirection = steer > 0f ? VehicleTurningDirection.Right : VehicleTurningDirection.Left;
        }

        private static VehicleSpinDirection SwipeDirection(Vector2 offset)
        {
            if (Mathf.Abs(offset.x) > Mathf.Abs(offset.y))
                return offset.x > 0f ? VehicleSpinDirection.Right : VehicleSpinDirection.Left;
            return offset.y > 0f ? VehicleSpinDirection.Up : VehicleSpinDirection.Down;
        }

        /// <summary>
        /// A new turn starts only when none is running; CarStatsManager._SpinSpeed is its time.
        /// </summary>
        private void StartSpin(VehicleSpinDirection direction)
        {
            if (_spin == null)
            {
                _spin = new VehicleSpinClass(direction, transform, _carStats._SpinSpeed);
            }
            else if (!_spin._isActive)
            {
                _spin.Reset(direction, _carStats._SpinSpeed);
            }
        }
    }
}

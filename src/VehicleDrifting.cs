/*
 * Adds a tilt-driven drift effect on top of VehicleController for mobile controls. A drift needs
 * Mobile control, speed above 1.5, at least two grounded wheels and the Turning gesture; tilt x is
 * scaled by 3 and clamped to ±1. Past 0.8 it counts as drifting: drift time builds up, sparks fire
 * when the tilt matches the turn direction, and the carBody model swings toward the velocity.
 * Releasing after more than 1.5 s of drifting adds a burst of speed. Otherwise the model eases
 * back to its rest rotation, and the visual wheels copy the controller's wheels every frame.
 */
using UnityEngine;
using BRIDAVEX;

public class VehicleDrifting : MonoBehaviour
{
    public bool IsDrifting { get; private set; }

    private Transform _WheelFL;
    private Transform _WheelFR;
    private Transform _WheelBL;
    private Transform _WheelBR;
    private VehicleStandardInput _inputController;
    private VehicleController _vehicleController;
    private float _AccelerometerX;
    private Transform _carModelTransform;
    private Rigidbody _rigidbody;
    private ParticleSystem _backLeftParticleSystem;
    private ParticleSystem _backRightParticleSystem;
    /// <summary>
    /// Seconds of continuous drift; reset whenever the drift conditions lapse.
    /// </summary>
    private float _driftingTime = 0;

    private void Awake()
    {
        _inputController = GetComponent<VehicleStandardInput>();
        _vehicleController = GetComponent<VehicleController>();
        _rigidbody = GetComponent<Rigidbody>();
        // Requires this exact child hierarchy; a missing child returns null and the chained
        // lookups throw.
        _carModelTransform = transform.FindChild("carBody");
        _WheelFL = _carModelTransform.FindChild("VisualTireFrontL");
        _WheelFR = _carModelTransform.FindChild("VisualTireFrontR");
        _WheelBL = _carModelTransform.FindChild("VisualTireBackL");
        _WheelBR = _carModelTransform.FindChild("VisualTireBackR");
        _backLeftParticleSystem = _carModelTransform.FindChild("BackLeftSparks").GetComponent<ParticleSystem>();
        _backRightParticleSystem = _carModelTransform.FindChild("BackRightSparks").GetComponent<ParticleSystem>();
    }

    void Start()
    {

    }
    void Update()
    {
        if (_inputController.ControlType == VehicleStandardInput.VehicleControlType.Mobile)
        {
            if (_rigidbody.velocity.magnitude > 1.5f && _vehicleController._groundedWheels > 1)
            {

                // Example: acceleration.x of 0.3 becomes 0.9, which passes the 0.8 threshold, so a
                // tilt of about 0.27 or more counts.
                _AccelerometerX = Mathf.Clamp(Input.acceleration.x * 3, -1, 1);
                if (_inputController.GestureType == VehicleStandardInput.VehicleGestureType.Turning)
                {
                    if (Mathf.Abs(_AccelerometerX) > 0.8f)
                    {
                        _driftingTime += Time.deltaTime;

                        // Sparks appear only when the tilt sign agrees with the turning direction,
                        // aimed 45 degrees around the vertical from the car's right or left.
                        if (_AccelerometerX > 0 && _inputController.TurningDirection == VehicleStandardInput.VehicleTurningDirection.Right)
                        {
                            _backLeftParticleSystem.transform.forward = Quaternion.AngleAxis(45, Vector3.up) * transform.right;
                            _backRightParticleSystem.transform.forward = Quaternion.AngleAxis(45, Vector3.up) * transform.right;
                            _backLeftParticleSystem.Emit(1);
                            _backRightParticleSystem.Emit(1);
                        }
                        else if (_AccelerometerX < 0 && _inputController.TurningDirection == VehicleStandardInput.VehicleTurningDirection.Left)
                        {
                            _backLeftParticleSystem.transform.forward = Quaternion.AngleAxis(-45, Vector3.up) * -transform.right;
                            _backRightParticleSystem.transform.forward = Quaternion.AngleAxis(-45, Vector3.up) * -transform.right;
                            _backLeftParticleSystem.Emit(1);
                            _backRightParticleSystem.Emit(1);
                        }

                        IsDrifting = true;
                    }
                    else
                    {
                        if (_driftingTime > 1.5f)
                        {
                            // VelocityChange adds velocity*1.5 directly, so 10 m/s becomes 25 m/s
                            // in the same direction.
                            _rigidbody.AddForce(_rigidbody.velocity * 1.5f, ForceMode.VelocityChange);
                            _driftingTime = 0;
                        }
                        IsDrifting = false;
                    }
                    // Runs below the threshold too; when IsDrifting is false, ResetDrifting also
                    // runs in the same frame, easing the other way.
                    Drift();
                }
                else
                {
                    _AccelerometerX = 0;
                    IsDrifting = false;
                    ResetDrifting();
                    _driftingTime = 0;
                }
            }
            else
            {
                _driftingTime = 0;
                IsDrifting = false;
            }
        }
        else
        {
            _driftingTime = 0;
            IsDrifting = false;
        }
        if (!IsDrifting)
        {
            ResetDrifting();
        }
        UpdateWheels();
    }

    private void Drift()
    {
        // Turns toward the velocity rotated by up to ±30 degrees, at a blend rate of deltaTime*5;
        // the speed check above keeps the velocity from being zero.
        _carModelTransform.forward = Vector3.Lerp(_carModelTransform.forward, Quaternion.AngleAxis(_AccelerometerX * 30, Vector3.up) * _rigidbody.velocity, Time.deltaTime * 5);
    }

    private void ResetDrifting()
    {
        _carModelTransform.localRotation = Quaternion.Lerp(_carModelTransform.localRotation, Quaternion.identity, Time.deltaTime * 5);
    }

    /// <summary>
    /// Assumes the controller's wheels are ordered front-left, front-right, back-left, back-right,
    /// and that there are at least four.
    /// </summary>
    private void UpdateWheels()
    {
        _WheelFL.localRotation = _vehicleController.wheels[0].wheelTransform.localRotation;
        _WheelFR.localRotation = _vehicleController.wheels[1].wheelTransform.localRotation;
        _WheelBL.localRotation = _vehicleController.wheels[2].wheelTransform.localRotation;
        _WheelBR.localRotation = _vehicleController.wheels[3].wheelTransform.localRotation;
    }
}

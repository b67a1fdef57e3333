/*
 * Runs a timed one-turn spin of a vehicle, and holds per-tire effect state and view settings. A
 * VehicleSpinClass is built or Reset with a direction and a duration, then needs Update called
 * once per frame. Each active frame rotates the transform by a slice of 360 degrees and pushes the
 * rigidbody along its local up axis, until the full turn is done or Stop is called. TireFxData and
 * VehicleViewConfig only hold values.
 */
using UnityEngine;

namespace BRIDAVEX {
    internal class VehicleSpinClass {

        private float _spinTimer;

        private float _spinAmountLeft = 360.0f;

        private float _translateAmountLeft;

        private float _spinSpeed = 1.0f;

        private float _translateSpeed = 1.0f;

        public VehicleSpinClass(VehicleStandardInput.VehicleSpinDirection spinDir, Transform t, float spinSpeed) {
            SpinDirection = spinDir;
            transform = t;
            _isActive = true;
            _spinSpeed = spinSpeed;
            _rigidbody = transform.GetComponent<Rigidbody>();
        }

        public VehicleStandardInput.VehicleSpinDirection SpinDirection {
            get;
            private set;
        }

        public bool _isActive {
            get;
            private set;
        }

        private Transform transform;

        private Rigidbody _rigidbody;

        public float forceSpinUp = 30.0f;

        /// <summary>
        /// Reuses the instance for a new spin by restoring the full 360-degree budget and making it
        /// active again.
        /// </summary>
        public void Reset(VehicleStandardInput.VehicleSpinDirection spinDir, float spinSpeed) {
            SpinDirection = spinDir;
            _spinAmountLeft = 360.0f;
            _translateAmountLeft = 0.0f;
            _isActive = true;
            _spinSpeed = spinSpeed;
            _rigidbody = transform.GetComponent<Rigidbody>();
        }

        public void Update() {
            if (_isActive) {
                // _spinSpeed is the seconds per full turn: with 0.5 and a 0.02 s frame the step is
                // 14.4 degrees, so the turn takes 25 frames.
                float spinAmount = Time.deltaTime * 360f / _spinSpeed;
                float translateAmount = Time.deltaTime * _translateSpeed;
                
                _spinAmountLeft -= spinAmount;
                _translateAmountLeft += translateAmount ;
                // On the last frame the overshoot is taken off, so the turn totals exactly 360
                // degrees: 10 left with a 14.4 step gives -4.4 and a last step of 10.
                if (_spinAmountLeft < 0.0f) {
                    spinAmount += _spinAmountLeft;
                    translateAmount -= _translateAmountLeft;
                    _isActive = false;
                }
                // Rotate works in local space, so Up and Down pitch around the vehicle's own x
                // axis and Left and Right yaw around its y axis.
                switch (SpinDirection) {
                    case VehicleStandardInput.VehicleSpinDirection.Up:
                        transform.Rotate(new Vector3(spinAmount, 0f,  0.0f));
                        _rigidbody.AddRelativeForce(new Vector3(0f, forceSpinUp, 0f));
                        break;
                    case VehicleStandardInput.VehicleSpinDirection.Down:
                        transform.Rotate(new Vector3(-spinAmount, 0f, 0.0f));
                        _rigidbody.AddRelativeForce(new Vector3(0f, forceSpinUp, 0f));
                    break;
                    case VehicleStandardInput.VehicleSpinDirection.Left:
                        transform.Rotate(new Vector3(0.0f, spinAmount, 0f));
                        _rigidbody.AddRelativeForce(new Vector3(0f, forceSpinUp, 0f));
                    break;
                    case VehicleStandardInput.VehicleSpinDirection.Right:
                        transform.Rotate(new Vector3(0.0f, -spinAmount, 0f));
                        _rigidbody.AddRelativeForce(new Vector3(0f, forceSpinUp, 0f));
                    break;
                }
            }
        }

        /// <summary>
        /// Ends the spin at once and leaves the vehicle at the angle it has reached.
        /// </summary>
        public void Stop() {
            _spinAmountLeft = 0f;
            _isActive = false;
        }
    }


    public class TireFxData {
        public TireMarksRenderer lastRenderer;

        public int lastMarksIndex = -1;

        public float marksDelta;

        public TireParticleEmitter lastEmitter;

        public float lastParticleTime = -1;

        public float slipTime;
    }

    public class VehicleViewConfig : MonoBehaviour {
	    public Transform lookAtPoint;
	    public Transform driverView;
	    public float viewDistance = 10;
	    public float viewHeight = 3.5f;
	    public float viewDamping = 3f;
	    public float viewMinDistance = 3.8f;
        public float viewMinHeight;
    }
}

using UnityEngine;

// These are "multipliers", so remember that numbers >1 mean stuff get bigger, and numbers <1 mean stuff gets smaller.
public class CarModifiers : MonoBehaviour 
{
	/// <summary>
	/// Each value scales the matching base car stat; 1 leaves it unchanged, and 0.5 halves it.
	/// </summary>
	[Header("Base values get multiplied by these values")]
	[Header("(values between 0.4 and 1.6 will work best)")]
	[Range(0, 2)]
	public float maxSpeedMod = 1;
	[Range(0, 2)]
	public float maxAccelerationMod = 1;
	[Range(0, 2)]
	public float turnRadiusMod = 1;
	[Range(0, 2)]
	public float tireFrictionMod = 1;
	[Range(0, 2)]
	public float carWeightMod = 1;
}

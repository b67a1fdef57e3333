using UnityEngine;

// this is set up to be similar to CarModifiers, mostly to allow for easy determining of their overall value
// Also: these are "multipliers", so remember that numbers >1 mean stuff get bigger, and numbers <1 mean stuff gets smaller.
public class CharModifiers : MonoBehaviour 
{
	/// <summary>
	/// Same fields as CarModifiers so both can be combined per stat; the narrower suggested range
	/// keeps the character's effect small next to the car's.
	/// </summary>
	[Header("Base values get multiplied by these values (small boost per char)")]
	[Header("(values between 0.8 and 1.2 will work best)")]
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

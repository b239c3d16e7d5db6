/*
 * A slowdown volume whose DoEvent adds resistance equal to R times the car's speed squared.
 * Additive mode sums it onto AdditiveVelRes. Otherwise ConstantVelRes is raised to this value but
 * never lowered; for example, R 10 at speed 3 gives 90.
 */
using UnityEngine;

/// <summary>
/// Registered the car to be affected by environmental conditions
/// </summary>
public class DunsfoldSlowdownTrigger : DunsfoldCarEvent
{
	[Header("R * velocity²")]
	public float AdditiveVelocityResistance = 10f;
	[Header("If false, this value is used if the total is less than this.")]
	public bool Additive = true;

	public override void DoEvent(DunsCar car)
	{
		if (Additive)
		{
			car.AdditiveVelRes += AdditiveVelocityResistance * car.GetVelocity() * car.GetVelocity();
		}
		else
		{
			float velRes = AdditiveVelocityResistance * car.GetVelocity() * car.GetVelocity();
			if (car.ConstantVelRes < velRes)
				car.ConstantVelRes = velRes;
		}

	}
}

using UnityEngine;
using System;

/// <summary>
/// Unlock attribute must be used with UnlockManager. This is used with static Action<T> delegate.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class UnlockAttribute : Attribute
{
	private Type myType;

	/// <summary>
	/// Stores the given type unchanged; GetMyType returns it as is, including null.
	/// </summary>
	public UnlockAttribute(Type type)
	{
		myType =  type;
	}

	public Type GetMyType()
	{
		return myType;
	}

}

using System;

/// <summary>
/// Names the challenge class whose how-to popup explains this challenge.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class HowToAttribute : Attribute
{
	public readonly Type Type;

	public HowToAttribute(Type type)
	{
		Type = type;
	}
}

/// <summary>
/// Names the challenge class whose pre-screen opens before this challenge.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PreScreenAttribute : Attribute
{
	public readonly Type Type;

	public PreScreenAttribute(Type type)
	{
		Type = type;
	}
}

/// <summary>
/// Names the challenge class whose card (a ChallengeElement) shows this challenge in the browser.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ChallengeElementAttribute : Attribute
{
	public readonly Type Type;

	public ChallengeElementAttribute(Type type)
	{
		Type = type;
	}
}

/// <summary>
/// Names the challenge family whose highscore list (rival list) shows its scores.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class HighScoreListAttribute : Attribute
{
	public readonly Type Type;

	public HighScoreListAttribute(Type type)
	{
		Type = type;
	}
}

/// <summary>
/// Lists a game mode asset class under its own type, for picking it in the editor.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ListerAttribute : Attribute
{
	public readonly Type Type;

	public ListerAttribute(Type type)
	{
		Type = type;
	}
}

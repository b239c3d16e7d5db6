using System;

/// <summary>
/// An attribute that names a class; each kind below says what the named class is for.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public abstract class NamedTypeAttribute : Attribute
{
	public readonly Type Type;

	protected NamedTypeAttribute(Type type)
	{
		Type = type;
	}
}

/// <summary>
/// Names the challenge class whose how-to popup explains this challenge.
/// </summary>
public class HowToAttribute : NamedTypeAttribute
{
	public HowToAttribute(Type type) : base(type) { }
}

/// <summary>
/// Names the challenge class whose pre-screen opens before this challenge.
/// </summary>
public class PreScreenAttribute : NamedTypeAttribute
{
	public PreScreenAttribute(Type type) : base(type) { }
}

/// <summary>
/// Names the challenge class whose card (a ChallengeElement) shows this challenge in the browser.
/// </summary>
public class ChallengeElementAttribute : NamedTypeAttribute
{
	public ChallengeElementAttribute(Type type) : base(type) { }
}

/// <summary>
/// Names the challenge family whose highscore list (rival list) shows its scores.
/// </summary>
public class HighScoreListAttribute : NamedTypeAttribute
{
	public HighScoreListAttribute(Type type) : base(type) { }
}

/// <summary>
/// Lists a game mode asset class under its own type, for picking it in the editor.
/// </summary>
public class ListerAttribute : NamedTypeAttribute
{
	public ListerAttribute(Type type) : base(type) { }
}

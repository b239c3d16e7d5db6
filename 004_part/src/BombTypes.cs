/// <summary>
/// Six serializable bomb kinds; explicit numbers keep stored values stable if reordered.
/// </summary>
[System.Serializable]
public enum BombTypes
{
	Left = 0,
	Right = 1,
	LR = 2,
	UD = 3,
	All = 4,
	Colors = 5,
}

/// <summary>
/// Achievements that AcheivementAnim shows with banners of their own; any other achievement index picks an entry of
/// its achieveArr, so these stay clear of those indices.
/// </summary>
public enum BonusTypes
{
	EBonus_BigWin		= 1000,
	EBonus_BiggestWin	= 1001,
}

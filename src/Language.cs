/// <summary>
/// The languages of the translations file, in the order of Translation's columns. Saved in
/// gameInfo.dat, so the order must not change.
/// </summary>
public enum Language
{
	English,
	Spanish,
	Dutch,
	French,
	Italian,
	ChineseSimplified,
	ChineseTraditional,
	Japanese,
	Korean,
	Russian,
	Turkish,
	Portuguese
}

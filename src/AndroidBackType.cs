/// <summary>
/// The screen that owns the Android back key; ViewModel.Update acts on it.
/// </summary>
public enum AndroidBackType
{
	None,
	Level,
	Settings,
	Language,
	Credit,
	Stats,
	Complete,
	Playing,
	Pause,
	GameOver
}

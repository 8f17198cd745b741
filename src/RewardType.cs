/// <summary>
/// What a rewarded ad pays out: AdsManagement raises DoTrialLevel or DoPlayerRevive from it.
/// </summary>
public enum RewardType
{
	Unknown,
	TrialLevel,
	PlayerRevive
}

/// <summary>
/// The kind of ad on screen, so a failure is reported through the matching event.
/// </summary>
public enum ShowAdsType
{
	VideoAd,
	InterstitialAd,
	RewardAd
}

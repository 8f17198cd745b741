/// <summary>
/// Outcome of a purchase or an ad, passed to the Purchaser and AdsManagement events.
/// </summary>
public enum CallBackResult
{
	successful,
	fail
}

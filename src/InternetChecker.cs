using UnityEngine;

public static class InternetChecker
{
	/// <summary>
	/// True when the device reports any network, by carrier data or by local area network.
	/// </summary>
	public static bool CheckNetworkAvailable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}

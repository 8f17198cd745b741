/// <summary>
/// Achievement ids of the game services console, one per achievement that DataManagement reports.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// Const strings are copied into each calling assembly at compile time, so a changed id takes
	/// effect only where the code using it is rebuilt. Level achievements run from 1 to 18 only; a
	/// level past 18 has no constant here.
	/// </summary>
	public const string achievement_complete_lvl_1 = "CgkI_complete_lvl_1";
	public const string achievement_complete_lvl_2 = "CgkI_complete_lvl_2";
	public const string achievement_complete_lvl_3 = "CgkI_complete_lvl_3";
	public const string achievement_complete_lvl_4 = "CgkI_complete_lvl_4";
	public const string achievement_complete_lvl_5 = "CgkI_complete_lvl_5";
	public const string achievement_complete_lvl_6 = "CgkI_complete_lvl_6";
	public const string achievement_complete_lvl_7 = "CgkI_complete_lvl_7";
	public const string achievement_complete_lvl_8 = "CgkI_complete_lvl_8";
	public const string achievement_complete_lvl_9 = "CgkI_complete_lvl_9";
	public const string achievement_complete_lvl_10 = "CgkI_complete_lvl_10";
	public const string achievement_complete_lvl_11 = "CgkI_complete_lvl_11";
	public const string achievement_complete_lvl_12 = "CgkI_complete_lvl_12";
	public const string achievement_complete_lvl_13 = "CgkI_complete_lvl_13";
	public const string achievement_complete_lvl_14 = "CgkI_complete_lvl_14";
	public const string achievement_complete_lvl_15 = "CgkI_complete_lvl_15";
	public const string achievement_complete_lvl_16 = "CgkI_complete_lvl_16";
	public const string achievement_complete_lvl_17 = "CgkI_complete_lvl_17";
	public const string achievement_complete_lvl_18 = "CgkI_complete_lvl_18";
	/// <summary>
	/// Three crystal-count achievements, named for totals of 30, 60 and 90.
	/// </summary>
	public const string achievement_collect_30_crystal = "CgkI_collect_30_crystal";
	public const string achievement_collect_60_crystal = "CgkI_collect_60_crystal";
	public const string achievement_collect_90_crystal = "CgkI_collect_90_crystal";
}

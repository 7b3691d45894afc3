/// <summary>
/// Values shared across screens.
/// </summary>
public class UserData {
	public static string debug = string.Empty;
	public static string userName = "CORN";
	/// <summary>
	/// The stage the ranking list opens at.
	/// </summary>
	public static int rankingPos;
}

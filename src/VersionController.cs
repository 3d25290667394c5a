
public class VersionController {

	public static string versionServer;

	/// <summary>
	/// True when the server's version is the one in Settings.
	/// </summary>
	public static bool check(){
		return versionServer == GameSettings.pack["version"].str;
	}
}

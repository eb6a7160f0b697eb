// Stands in for the score-service SDK (RMCManager): the result screen asks it whether the player
// may enter a partner app's score tournament and sends the score there. It reaches no server:
// every call answers ERROR (neither 10, done, nor 90, retry) and the message says why.
public class RMCManager
{
	public const int ERROR = -1;

	static RMCManager s_Instance;

	public static RMCManager getInstance()
	{
		if (s_Instance == null) s_Instance = new RMCManager();
		return s_Instance;
	}

	public int rmc_app_init(string url, string appId, string version, string scheme)
	{
		return ERROR;
	}

	public int rmc_app_score(string url, string appId, string score)
	{
		return ERROR;
	}

	public string rmc_get_message()
	{
		return "score service not available";
	}
}

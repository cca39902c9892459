// Stand-in for the AdMob banner plugin. There is no ad network here, so every banner request fails.
public class AdmobPlug
{
	public enum STATE_ADMOB
	{
		None,
		Request,
		Loaded,
		Fail,
	}

	private static AdmobPlug _instance = null;

	public STATE_ADMOB State = STATE_ADMOB.None;
	/// Whether the banner is shown.
	public bool IsShown { get; private set; }

	public static AdmobPlug Get()
	{
		if (_instance == null) _instance = new AdmobPlug();
		return _instance;
	}

	/// <summary>
	/// Fails at once in this stub; the real plugin requests a banner over the network.
	/// </summary>
	public void RequestBanner()
	{
		// the request cannot reach an ad network
		State = STATE_ADMOB.Fail;
	}

	public void ShowBanner() { IsShown = true; }

	public void HideBanner() { IsShown = false; }
}

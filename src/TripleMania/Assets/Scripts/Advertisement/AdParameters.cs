/// <summary>
/// Per-ad-type switches and start run counts; by default banners are off, interstitials and
/// rewarded ads on, and run counts zero.
/// </summary>
public class AdParameters 
{
	public bool BannerAllowed;
	public int BannerStartRunCount;
	public bool InterstitialAllowed;
	public int InterstitialStartRunCount;
	public bool RewardedAllowed;
	public int RewardedStartRunCount;

	public AdParameters()
	{
		BannerAllowed = false;
		InterstitialAllowed = true;
		RewardedAllowed = true;
	}
}

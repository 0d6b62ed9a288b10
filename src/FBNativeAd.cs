/*
 * Requests one Facebook Audience Network native ad when the scene starts and tracks its progress
 * in the inherited nativeAdState. The request is skipped when PelneVia reports no connection or an
 * app purchase. The ad is tied to this object and its call-to-action buttons so impressions and
 * clicks are counted. Once it loads, coroutines on this object fetch its icon and cover images,
 * which NativeController later reads.
 */
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;

public class FBNativeAd : INativeAd 
{

	private string adUnitId = "unused";

	public NativeAd nativeAd;

	public Button[] CallToActionBtns;

	public static FBNativeAd instance;

	/// <summary>
	/// Only the first instance is kept; any later copy destroys its own object.
	/// </summary>
	private void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		else if(instance != this)
		{
			Destroy(gameObject);
		}
	}


	// Use this for initialization
	void Start () {
		try{
			adUnitId = "YOUR_FACEBOOK_NATIVE_PLACEMENT_ID";
			networkName = "Facebook";
			LoadNativeAd();
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	public override void LoadNativeAd () {
		try
		{
			Debug.Log("================== Start  LoadNativeAd");
			// When skipped, nativeAd and nativeAdState keep whatever they held before.
			if (!canUsedNativeAd())
			{
				return;
			}

			NativeAd ad = new NativeAd(adUnitId);

			nativeAd = ad;

			nativeAd.RegisterGameObjectForImpression(gameObject, CallToActionBtns);

			// Handlers are attached and the state is set to Loading before LoadAd, so the load or
			// failure callback always sets the final state instead of being overwritten.
			nativeAd.NativeAdDidLoad += FBNativeAdLoaded;
			nativeAd.NativeAdDidFailWithError += FBNativeAdLoadFailed;
			nativeAd.NativeAdDidClick += FBNativeAdClicked;
			NativeAdLoaing();
			nativeAd.LoadAd();
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void FBNativeAdLoaded()
	{
		try{
			NativeAdLoaded();
			StartCoroutine(nativeAd.LoadIconImage(nativeAd.IconImageURL));
			StartCoroutine(nativeAd.LoadCoverImage(nativeAd.CoverImageURL));
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void FBNativeAdLoadFailed(string msg)
	{
		try
		{
			NativeAdLoadFailed();
			Debug.Log(string.Format("==================facebook load fail:{0}", msg));
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void FBNativeAdClicked()
	{
		try
		{
			NativeAdClick();
			Debug.Log("==================Native ad clicked.");
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	private void OnDestroy()
	{
		if (nativeAd)
		{
			nativeAd.Dispose();
		}
		Debug.Log("NativeAdTest was destroyed!");
	}

}

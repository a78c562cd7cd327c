/*
 * Keeps banner and tablet flags for ads. On wake, and only when ads are enabled, it flags screens
 * wider than 728 pixels as tablets and requests an interstitial.
 */
using UnityEngine;

	public class AdvertSystem : MonoBehaviour
	{
		public bool IsTablet { get { return isTablet; } }
		
		private bool bannerVisible;
		private bool isTablet;
		private bool bannerAdLoaded;
		
		private void Awake()
		{
			if (GlobalData.AdsEnabled)
			{
			    if (Screen.width > 728) isTablet = true;
				LoadInterstitial();
			}
		}
		
		public void LoadInterstitial()
		{
		}
		
		public void ShowInterstitial()
		{
		}
		
		public void ShowBanner()
		{
			bannerVisible = true;
			bannerAdLoaded = false;
		}
		
		public void HideBanner()
		{
			bannerVisible = false;
			
			Debug.Log("hide banner");
		}
		
		private void Update()
		{
			if (GlobalData.AdsEnabled)
			{
			}
		}
	}

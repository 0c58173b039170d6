// Stand-in for the league's advert service (PLAdvertManager): it serves no advert; it records the
// advert object it was given, the link opens and the interstitials asked for.
using UnityEngine;

public class PLAdvertManager
{
	static PLAdvertManager instance;
	public static PLAdvertManager Instance { get { return instance ??= new PLAdvertManager(); } }

	public GameObject adsObject;
	public int linksOpened;
	public int interstitialsRequested;

	public void SetAdsObject(GameObject adsObject) { this.adsObject = adsObject; }
	public void RetrieveAdvert() {}
	public void LoadAdvertLink() { linksOpened++; }
	public void ShowAdmobInterstitialAd() { interstitialsRequested++; }
}

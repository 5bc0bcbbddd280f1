/*
 * Shows the sheep held in ObservePanel.subject along with the static sellingPrice. Each time the
 * panel is enabled, the price label counts up from 0, stars fade in for the breed's configured
 * star rank, and a sprite is chosen by the sheep's status. Each enable may also show an
 * interstitial ad.
 */
using UnityEngine;
using System.Collections;

public class SoldPanel : MonoBehaviour
{
	static Sheep subject{get{return ObservePanel.subject;}}
	public static int sellingPrice;
	public UILabel sheepName, sheepBreed, priceLabel;
	public UISprite[] stars = new UISprite[5];
	public SheepSprite sheepSprite;

	void OnEnable() {
		// With no subject the labels are blanked, and SetStar(0) leaves all stars transparent.
		if(subject == null) {
			sheepName.text = string.Empty;
			sheepBreed.text = string.Empty;
			SetStar(0);
			priceLabel.text = string.Empty;
		}
		else {
			sheepName.text = "[000000]"+subject.sheepName;
			sheepBreed.text = TextLocalization.Language.text (subject.breedName);
			SetStar(ShephardConfig.SheepCfg[subject.breedName]["star"].AsInt);
			priceLabel.text = "0";
			
			// A price of 0 or below plays Sad and leaves the label at "0".
			if(sellingPrice > 0) {
				StartCoroutine(numberUp(priceLabel, sellingPrice, 0, 0.6f));
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Good");
			}
			else
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Sad");

			string breedName = subject.breedName;
			// The sprite shown depends on status: Default uses the breed's configured child form,
			// Old and Ghost use fixed sprite ids, and any other status shows the breed itself.
			switch(subject.status) {
			case (int)SheepStatusType.Default:
				breedName = (string)ShephardConfig.SheepCfg[breedName]["child"];
				break;
			case (int)SheepStatusType.Old:
				breedName = "ZZ00999";
				break;
			case (int)SheepStatusType.Ghost:
				breedName = "ZZ00994";
				break;
			}

			sheepSprite.Show(breedName, true);
			sheepSprite.FadeIn();
		}
		showAd();
	}

	void showAd() {
		// Below 2 units of totalPlayingTime an interstitial shows on about 20% of enables; from
		// then on, about 40%.
		if((float)SaveData.instance.totalPlayingTime < 2f){
			if(Random.value < 0.2f) {	//20%
				ZallaDexAds.AdsController.showInterstitial();
			}
		}
		else {
			if(Random.value < 0.4f) {
				ZallaDexAds.AdsController.showInterstitial();
			}
		}
	}

	/// <summary>
	/// At speed 0.6 the count takes about 1.7 s. The int cast truncates, so an end of 100 shows 50
	/// at timer 0.5, and Lerp clamps the final frame to endNumber.
	/// </summary>
	IEnumerator numberUp(UILabel label, int endNumber, int startNumber=0, float speed=1f) {
		float timer = 0;
		while(timer<1) {
			timer += Time.deltaTime*speed;
			label.text = ((int)Mathf.Lerp(startNumber, endNumber, timer)).ToString();
			yield return null;
		}
	}

	void SetStar(int rank) {
		StartCoroutine(StarAnim(rank));
	}

	/// <summary>
	/// All stars start transparent. After 0.5 s the first rank stars fade in one after another,
	/// each over 0.38/0.9 ≈ 0.42 s. rank must not exceed stars.Length.
	/// </summary>
	IEnumerator StarAnim(int rank) {
		for(int i=0; i<stars.Length; i++) {
			stars[i].enabled = true;
			stars[i].alpha = 0;
		}
		yield return new WaitForSeconds(0.5f);
		float speed = 0.9f/0.38f;
		for(int i=0; i<rank; i++) {
			float timer = 0;
			while(timer<1) {
				timer += Time.deltaTime*speed;
				stars[i].alpha = Mathf.Min(timer, 1);
				yield return null;
			}
		}
	}
}

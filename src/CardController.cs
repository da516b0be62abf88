/*
 * Shows one collection card as a pop-up panel that grows in and shrinks out over five frames.
 * SetCard fills the picture, texts, NEW badge, share button and rarity stars from the card index
 * and ownership. Close starts the shrink, and the object then deactivates itself so its owner can
 * destroy it. Sns writes the card thumbnail to a file and shares it with a localized message.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class CardController : MonoBehaviour
{
	public GameObject	panelParent;
	public Image imgCard;
	public Text textCardIndex;
	public Text textCardTitle;
	public Text textCardDesc;
	public Image imgNew;
	public Image imgStar0;
	public Image imgStar1;
	public Image imgStar2;
	public Button btnSns;

	private int	CardIndex;
	private string	Message = "Get new characters by\nclearing missions!\nCheck characters!";
	private string	Message_ja = "ミッションクリアで新キャラゲット！\nCHARACTERをチェックしよう！";
	/// <summary>
	/// Keeps the share counter from growing more than once per panel, however often share is
	/// pressed.
	/// </summary>
	private bool	CardPosted = false;
	/// <summary>
	/// Animation step from 0 to 5; the scale is AnimeTimer/5, so a value of 3 gives 0.6.
	/// </summary>
	private int		AnimeTimer;
	private bool	Closeing;

	// Use this for initialization
	void Start ()
	{
		CardPosted = false;
		AnimeTimer = 0;
		panelParent.transform.localScale = new Vector3(AnimeTimer/5.0f, AnimeTimer/5.0f, 1.0f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Closeing){
			if(AnimeTimer>0){
				AnimeTimer --;
			}else{
				// Deactivating instead of destroying lets the owning controller see activeSelf go
				// false and destroy the panel itself.
				this.gameObject.SetActive(false);
			}
		}else{
			if(AnimeTimer<5){
				AnimeTimer ++;
			}
		}
		panelParent.transform.localScale = new Vector3(AnimeTimer/5.0f, AnimeTimer/5.0f, 1.0f);
	}

	public	void	SetCard(int idx, bool newcard, bool snsbtn)
	{
		CardIndex = idx;

		string	jasuffix = string.Empty;
		if(Application.systemLanguage == SystemLanguage.Japanese){
			// Appended to text resource paths, so card 7 loads Text/lib07_name_ja instead of
			// Text/lib07_name.
			jasuffix = "_ja";
		}
		textCardIndex.text = string.Format("{0:00}", CardIndex);
		// Owned cards show the picture, name and description; unowned ones show a shadow sprite,
		// no title and the mission text for that card.
		if(GameData.Instance.HasCard[idx]){
			imgCard.sprite = Resources.Load<Sprite>(string.Format("Textures/Menu/Collection/library_image{0:00}", idx));

			textCardTitle.text = Resources.Load<TextAsset>(string.Format("Text/lib{0:00}_name", CardIndex) + jasuffix).text;
			textCardDesc.text = Resources.Load<TextAsset>(string.Format("Text/lib{0:00}_desc", idx) + jasuffix).text;
		}else{
			imgCard.sprite = Resources.Load<Sprite>(string.Format("Textures/Menu/Collection/library_shadow{0:00}", idx));

			textCardTitle.text = string.Empty;
			textCardDesc.text = Resources.Load<TextAsset>(string.Format("Text/lib{0:00}_mission", idx) + jasuffix).text;
		}
		if(newcard){
			imgNew.enabled = true;
		}else{
			imgNew.enabled = false;
		}
		if(snsbtn){
			btnSns.image.enabled = true;
		}else{
			btnSns.image.enabled = false;
		}

		// Rarity 1 to 3 lights that many stars; any other value hides all three.
		switch(GameData.CardRarityList [CardIndex])
		{
			default:
				imgStar0.enabled = false;
				imgStar1.enabled = false;
				imgStar2.enabled = false;
				break;
			case 1:
				imgStar0.enabled = true;
				imgStar1.enabled = false;
				imgStar2.enabled = false;
				break;
			case 2:
				imgStar0.enabled = true;
				imgStar1.enabled = true;
				imgStar2.enabled = false;
				break;
			case 3:
				imgStar0.enabled = true;
				imgStar1.enabled = true;
				imgStar2.enabled = true;
				break;
		}
	}

	public void Close()
	{
		Closeing = true;
		// Removes any thumbnail the share coroutine wrote, so it does not outlive the panel.
		if(File.Exists(Application.persistentDataPath+ "/thumb.png")){
			File.Delete(Application.persistentDataPath+ "/thumb.png");
		}
	}
	IEnumerator SNSGetCardPost()
	{
		// Encodes the thumbnail as PNG to a fixed file, overwriting any earlier one, so the share
		// call can attach it by path.
		var spr = Resources.Load<Sprite>(string.Format("Textures/Menu/Collection/library_thumb{0:00}", CardIndex));
		byte[] bin = spr.texture.EncodeToPNG();
		FileStream file = File.Open(Application.persistentDataPath + "/thumb.png", FileMode.Create);
		BinaryWriter bw = new BinaryWriter(file);
		bw.Write(bin);
		bw.Close();

		while(!File.Exists(Application.persistentDataPath+ "/thumb.png")){
			Debug.Log(">>>>> Temporary Screenshot have not been written yet.");
			yield return null;
		}

		string	mes, url;
		if(Application.systemLanguage == SystemLanguage.Japanese){
			mes = string.Format("{0} {1} ", Message_ja, "#otokotower");
			url = "http://www.stacking-game.example/";
		}else{
			mes = string.Format("{0} {1} ", Message, "#otokotower");
			url = "http://www.stacking-game.example/index_en.html";
		}
		Debug.Log(mes + url);

		SocialConnector.Share(mes, url, Application.persistentDataPath + "/thumb.png");

		// Counts the share and saves only on the first press for this panel.
		if(!CardPosted){
			GameData.Instance.CntTweetGetCard ++;
			GameData.Instance.SaveData();
			CardPosted = true;
		}
	}
	public void Sns()
	{
		// Presses during the shrink animation are ignored.
		if(!Closeing){
			StartCoroutine ("SNSGetCardPost");
		}
	}

}

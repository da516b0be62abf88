/*
 * Fills a scroll panel of buttons with card thumbnails and opens a CardController panel on a
 * press, destroying it once its close animation deactivates it.
 */
using UnityEngine;

using UnityEngine.UI;

public class CollectionController : MonoBehaviour
{
	public	GameObject	prefabGetCard;
	public	GameObject	UICanvas;
	public	GameObject	panelScroll;

	private	GameObject	panelGetCard;

	private Button[]	btnList;

	// Use this for initialization
	void Start ()
	{
		btnList = panelScroll.GetComponentsInChildren<Button>();
		for(int i=0; i<btnList.Length; i++){
			// Button i maps to card i+1; unowned cards keep the button's default sprite.
			if(GameData.Instance.HasCard[i+1]){
				btnList [i].image.sprite = Resources.Load<Sprite>(string.Format("Textures/Menu/Collection/library_thumb{0:00}", i+1));
			}
			// Copied per iteration so each listener keeps its own card index instead of the shared
			// loop variable.
			int	idx = i+1;
			Debug.Log("add " + i.ToString());
			btnList[i].onClick.AddListener(() => Clicked(idx));
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// panelGetCardが退場アニメを終わったら消す。
		if(panelGetCard!=null && !panelGetCard.activeSelf){
			Destroy(panelGetCard);
			panelGetCard = null;
		}
	}
		
	private void Clicked(int idx)
	{
		if(panelGetCard!=null){
			Destroy(panelGetCard);
		}
		panelGetCard = Instantiate(prefabGetCard) as GameObject;
		CardController	ctrlGetCard = panelGetCard.GetComponent<CardController>();
		// Opened from here with no NEW badge and no share button.
		ctrlGetCard.SetCard(idx, false, false);
		panelGetCard.transform.SetParent(UICanvas.transform, false);
	}
}

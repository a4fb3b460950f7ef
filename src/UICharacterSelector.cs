/*
 * Runs a character picker that steps through the character IDs in list order, previewing each on
 * the player and showing its gem cost while locked. Initialize must run first, because it loads
 * the list and the saved selection that every step starts from. Each step updates the current ID,
 * then refreshes the arrows and the cost display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSelector : MonoBehaviour {

	public GameObject UINextButton;
	public GameObject UIPrevButton;
	public GameObject CostObj;
	public Text CostText;


	private List<string> charactersList;
	private string currCharacter;

	public void Initialize()
	{
		charactersList = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharacterIDS();
		currCharacter = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter();

		ProcessNextPrevButtons();
		ProcessDetails();
	}

	private void ProcessNextPrevButtons()
	{
		// The first-ID check runs first, so a one-character list hides the previous arrow and
		// still shows next.
		if (currCharacter.Equals(charactersList[0]))
		{
			UIPrevButton.SetActive(false);
			UINextButton.SetActive(true);
		}
		else if (currCharacter.Equals(charactersList[charactersList.Count - 1]))
		{
			UINextButton.SetActive(false);
			UIPrevButton.SetActive(true);
		}
		else
		{
			UIPrevButton.SetActive(true);
			UINextButton.SetActive(true);
		}
	}

	private void ProcessDetails()
	{
		InGameItem details = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetCharacterData(currCharacter);

		if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsCharacterUnlocked(currCharacter))
		{
			CostObj.SetActive(false);
			// Browsing onto an owned character saves it as the selection at once; a locked one
			// leaves the last saved selection in place.
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCurrentSelectedCharacter(details._ID);
		}
		else
		{
			CostText.text = details._Cost.ToString();
			CostObj.SetActive(true);
		}
	}

	public void LoadNextCharacter()
	{
		// IndexOf returns -1 for an ID not in the list, so next would move to index 0.
		int currIndex = charactersList.IndexOf(currCharacter);
		currIndex++;
		if(currIndex < charactersList.Count)
		{
			VELTEREL_WB_Singleton<GameManager>.Instance.ChangePlayerCharacter(charactersList[currIndex]);
			currCharacter = charactersList[currIndex];

			ProcessNextPrevButtons();
			ProcessDetails();
		}
	}

	public void LoadPrevCharacter()
	{
		int currIndex = charactersList.IndexOf(currCharacter);
		currIndex --;
		if(currIndex >= 0)
		{
			VELTEREL_WB_Singleton<GameManager>.Instance.ChangePlayerCharacter(charactersList[currIndex]);
			currCharacter = charactersList[currIndex];

			ProcessNextPrevButtons();
			ProcessDetails();
		}
	}

	public void UnlockCharacter()
	{
		InGameItem details = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetCharacterData(currCharacter);
		// A balance exactly equal to the cost is enough: 500 gems buy a 500-gem character and
		// leave 0.
		if (VELTEREL_WB_Singleton<GameManager>.Instance.GetGemsBalance()  >= details._Cost )
		{
			VELTEREL_WB_Singleton<GameManager>.Instance.ConsumeVirtualCurrency(CurrencyType.Gems, details._Cost);
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCharacterBought(details._ID);
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCurrentSelectedCharacter(details._ID);

			CostObj.SetActive(false);
		}
		else
		{
			VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("NOT ENOUGH GEMS!", UISystem.NotificationLocation.Top);
			// With too few gems, the store menu is pulled from the pool along with the notice.
			VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_IAPMenu");
		}
	}

	public void CloseMenu()
	{
		// Puts the player back on the saved selection, undoing any preview of a locked character.
		VELTEREL_WB_Singleton<GameManager>.Instance.ChangePlayerCharacter(VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter());

		// The main menu is fetched and initialized only in the callback, after this menu has gone
		// back to the pool.
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, 
			()=> { 
				GameObject obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_MainMenu");
				UIMainMenu mainMenu = obj.GetComponent<UIMainMenu>();
				mainMenu.Initialize();
			}
		);
	}


}

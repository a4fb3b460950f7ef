/*
 * Controls the main menu: its buttons hand off to other pooled menus or level loads, and it keeps
 * the remove-ads button and two unlock badges in step with game data. Menus that replace this one
 * are fetched in the callback passed to ReturnItemToPool, after this menu goes back to the pool.
 * The store and tutorial overlays are fetched while it stays open. It also returns itself to the
 * pool when the game starts or when a close request names its GameObject.
 */
using RalraTo;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenu : MonoBehaviour, IResetToDefaults {
    public GameObject RemoveAdsObj;
    public GameObject OfflineGemsIndicator;
    public GameObject NewItemIndicator;

    private void OnEnable() {
        VirtualItem.onItemBalanceUpdated += VirtualItem_onItemBalanceUpdated;     
        GameManager.onGameStart += GameManager_onGameStart;
        GameManager.onCloseUIMenu += GameManager_onCloseUIMenu;
    }    

    private void OnDisable() {
        VirtualItem.onItemBalanceUpdated -= VirtualItem_onItemBalanceUpdated;
        GameManager.onGameStart -= GameManager_onGameStart;
        GameManager.onCloseUIMenu -= GameManager_onCloseUIMenu;  
    }

    void GameManager_onCloseUIMenu(string name) {
        // Close requests are matched by GameObject name, so the pooled instance's name must equal
        // the string GameManager sends.
        if(gameObject.name.Equals(name)) {
            CloseMenu();
        }
    }  

    void GameManager_onGameStart() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
    }

    void VirtualItem_onItemBalanceUpdated(VirtualItem item, int balance, int amtAdded) {
        // Balance changes for any other item are ignored here.
        if(item.ItemID.Equals("velterel_jd_remove_ads")) {
            CheckForRemoveAdaBalance();
        }
    }    

    /// <summary>
    /// UIOfflineGemsMenu.CloseMenu calls this after fetching the menu, so the badges reflect an
    /// upgrade just bought there.
    /// </summary>
    public void Initialize() {
        ProcessUnlockIndicators();
    }

    public void PlayGame() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
    }    

    public void CheckForRemoveAdaBalance() {
        // Any positive balance counts as owned, so the button hides once the item has been bought.
        if(VirtualStorage.GetItemBalance("velterel_jd_remove_ads") > 0) {
            RemoveAdsObj.SetActive(false);
        } else {
            RemoveAdsObj.SetActive(true);
        }
    }

    public void OpenSettingsMenu() {
        // The settings menu is fetched and initialized only inside the return callback, once this
        // menu is back in the pool.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject,()=> {
            GameObject settingsMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_SettingsMenu");
            settingsMenu.GetComponent<UISettingsMenu>().Initialize();
        });
    }

    public void OpenIAPStore() {
        // The store opens on top without returning this menu to the pool.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_IAPMenu");
    }

    public void OpenOfflineGemsMenu() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject,()=> {
            GameObject offlineMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_OfflineGemsMenu");
            offlineMenu.GetComponent<UIOfflineGemsMenu>().Initialize();
        });        
    }

    public void OpenTutorialMenu() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_Tutorial");
    }

    public void LoadTutorialLevel() {
        // Both flags are set before LoadLevel so they are already in place when the main level
        // loads.
        VELTEREL_WB_Singleton<GameManager>.Instance.isTempTutorialLoad = true;
        VELTEREL_WB_Singleton<GameManager>.Instance.isTutorialLevel = true;
        VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.MainLevel);
    }

    public void OpenCharacterSelectMenu() {
        // The character selector is fetched and initialized in the callback handed to LoadLevel,
        // not right after the call.
        VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(
            GameLevels.SkinSelector,
            true,
            ()=> {
                GameObject menu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_CharacterSelector");
                menu.GetComponent<IInitialize>().Initialize();
            }
        );
    }

    public void ProcessUnlockIndicators() {
        // Both badges start hidden, then the new-item badge follows CharacterDataManager and the
        // offline-gems badge follows whether a gems-per-hour upgrade is available.
        OfflineGemsIndicator.SetActive(false);
        NewItemIndicator.SetActive(false);
        
        //check for new items
        if(VELTEREL_WB_Singleton<CharacterDataManager>.Instance.isNewItemAvailableToCheck()) {
            NewItemIndicator.SetActive(true);
        } else {
            NewItemIndicator.SetActive(false);
        }
        //check if there are upgrades availbale
        if(VELTEREL_WB_Singleton<GameManager>.Instance.IsGemsPerHourUpgradeAvailable()) {
            OfflineGemsIndicator.SetActive(true);
        } else {
            OfflineGemsIndicator.SetActive(false);
        }
    }

    //for flickering animation
    IEnumerator AnimateImageFlicker(Image img,float delay) {
        // Waits delay seconds, then shows and hides img four times for 0.25 s each; a delay of 1
        // finishes after 3 s with the image hidden.
        yield return new WaitForSeconds(delay);
        for(int i = 0; i < 4; i++) {
            img.enabled = true;
            yield return new WaitForSeconds(0.25f);
            img.enabled = false;
            yield return new WaitForSeconds(0.25f);
        }     
    }

    private void CloseMenu() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
    }
    
    public void ResetToDefaults() {
    }
}

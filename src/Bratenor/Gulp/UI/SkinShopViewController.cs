/*
 * Skin shop grid. Skin data, skin buttons, buy buttons and images are parallel lists with the same
 * index. On enable each slot gets its sprite, locked skins are dimmed, the selected skin's marker
 * child is shown and click handlers are wired. Slots above 6 also get a buy button. Selecting
 * works only on unlocked skins. Buying either sends the player to the coin shop or spends
 * TotalScore, unlocks the skin, selects it and signals the coin change. PlayerSkinIndex holds the
 * selection.
 */
using System.Collections.Generic;
using UnityEngine;
using Bratenor.Game.UI;
using UnityEngine.UI;
using Bratenor.Gulp.Game;
using Bratenor.Game.Signal;
using Bratenor.Game.Core;

namespace Bratenor.Gulp.UI
{
public class SkinShopViewController : Bratenor.Game.UI.UIScreen
{
    public List<Skin> m_PlayerSkins;
    public List<Button> m_SkinButtons, BuyButtons;
    public List<Image> m_SkinImages;

    void OnEnable()
    {
        for (int i = 0; i < m_SkinButtons.Count; i++)
        {
            // The loop index is copied into a local variable so each lambda captures its own
            // value; capturing i would give every button the final count.
            int index = i;
            m_SkinImages[i].GetComponent<Image>().sprite = m_PlayerSkins[i].SkinSprite;
            m_SkinImages[i].GetComponent<Image>().SetNativeSize();
            
			if (m_PlayerSkins[i].itemStatus == ItemStatus.Locked)
			{
				Color c = m_SkinButtons[i].GetComponent<Image>().color;
				// The button's colour at half alpha is applied to the skin image to mark it as
				// locked.
				c.a = 0.5f;
				m_SkinImages[i].GetComponent<Image>().color = c;
			}
			else
			{	
				// Only slots 7 and up have buy buttons, so only they are enabled and lose the buy
				// button once owned.
				if (i > 6)
				{
					m_SkinButtons[i].interactable = true;
                	BuyButtons[i].gameObject.SetActive(false);
				}
			}

            // A missing PlayerSkinIndex reads as 0, so the first skin is marked by default.
            if (i == PlayerPrefs.GetInt("PlayerSkinIndex"))
            {

                m_SkinImages[i].transform.GetChild(0).gameObject.SetActive(true);
                m_SkinImages[i].transform.GetChild(0).GetComponent<Image>().SetNativeSize();
            }

            m_SkinButtons[i].onClick.AddListener(() => { SelectSkin(index); });

            if (i > 6)
            {
                BuyButtons[i].onClick.AddListener(() => { UnlockSkin(index); });
            }
        }
    }
    void OnDisable()
    {
        for (int i = 0; i < m_SkinButtons.Count; i++)
        {
            m_SkinButtons[i].onClick.RemoveAllListeners();

            if (i > 6)
            {
                BuyButtons[i].onClick.RemoveAllListeners();
            }
        }
    }
    void UpdatePlayer(Skin playerSkinToUpdate)
    {
        Director.Instance.UpdatePlayerSkin(playerSkinToUpdate);
    }
    void SelectSkin(int index)
    {
        if (m_PlayerSkins[index].itemStatus == ItemStatus.Unlocked)
        {
            // The marker on the previous selection is hidden before the new one is shown, so only
            // one marker is visible.
            m_SkinImages[PlayerPrefs.GetInt("PlayerSkinIndex")].transform.GetChild(0).gameObject.SetActive(false);
            UpdatePlayer(m_PlayerSkins[index]);
            m_SkinImages[index].transform.GetChild(0).gameObject.SetActive(true);
            PlayerPrefs.SetInt("PlayerSkinIndex", index);
        }
    }

    public void UnlockSkin(int index)
    {
        Debug.Log("Unlocking " + m_PlayerSkins[index].name + " Skin.");
        int coinCount = PlayerPrefs.GetInt("TotalScore");
        // With 300 coins, a 250 price leaves 50 after purchase, while a 400 price goes to the coin
        // shop instead.
        if(coinCount < m_PlayerSkins[index].Price)
        {
            Debug.Log("Not Enough Coins.");
            
            UIManager.Instance.Back();
            Singleton<Signal>.Instance.Emit(SignalIdentifiers.GamePlay.SwitchToCoinScreen);
        }
        else
        {
            PlayerPrefs.SetInt("TotalScore", coinCount - m_PlayerSkins[index].Price);
            m_PlayerSkins[index].itemStatus = ItemStatus.Unlocked;
            AudioManager.instance.PlayEffect(EffectName.Purchase);
            Color c = m_SkinButtons[index].GetComponent<Image>().color;
            c.a = 1f;
            m_SkinImages[index].GetComponent<Image>().color = c;
            m_SkinButtons[index].interactable = true;
            // MainMenuViewController listens for this signal and refreshes its stars text from
            // TotalScore.
            Singleton<Signal>.Instance.Emit(SignalIdentifiers.GamePlay.CoinUpdated);
            m_SkinImages[PlayerPrefs.GetInt("PlayerSkinIndex")].transform.GetChild(0).gameObject.SetActive(false);
            UpdatePlayer(m_PlayerSkins[index]);
            m_SkinImages[index].transform.GetChild(0).gameObject.SetActive(true);
            PlayerPrefs.SetInt("PlayerSkinIndex", index);
            BuyButtons[index].gameObject.SetActive(false);
        }
    }

}
}

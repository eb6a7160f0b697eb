/*
 * Added to each cloned status widget to keep its number in step with the cached user info.
 * UpdateStatus shows diamond plus free diamond, coin, or extra hearts depending on the status. For
 * Heart it also toggles the heart icons. Each frame, Update copies the countdown text from the
 * header and redraws the icons when the header's heart count grows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StatusUpdater : MonoBehaviour
{
    private NumberManager m_StatusValue;
    private StatusHandler.STATUS m_updatingStatus;
    private int m_LastValue;
	private List<GameObject> hearts;
	private Text textTimeRemain;
	private HeaderMenu headerMenu;

	private int m_drawHeart;

    public void SetStatus(StatusHandler.STATUS status, int newValue = -1)
    {
        this.m_updatingStatus = status;
        this.UpdateStatus();
        // A non-negative newValue replaces the value UpdateStatus just set. The default -1 keeps
        // the user-info value.
        if (newValue >= 0) {
            m_LastValue = newValue;
            m_StatusValue.forceSetValue(m_LastValue);
        }

		if(m_updatingStatus == StatusHandler.STATUS.Heart){
			textTimeRemain = Helper.FindChild<Text>(this,"textTimeRemain");
			headerMenu = UIManager.GetHeaderMenuWithoutCreate();
		}

    }

    void Awake()
    {
        // Runs on AddComponent, before SetStatus. If several direct children hold a NumberManager,
        // the last one found wins.
        foreach (Transform child in this.transform) {
            if (child.GetComponent<NumberManager>() != null) {
                m_StatusValue = child.GetComponent<NumberManager>();
                m_StatusValue.SetAnime(false);
            }
        }
        if (m_StatusValue == null) {
            return;
        }
    }

	void Update(){
		if(m_updatingStatus == StatusHandler.STATUS.Heart){
			if(textTimeRemain != null && headerMenu != null){
				textTimeRemain.text = headerMenu.TextTimeRemain.text;
			}

			// Only a rise in the header's count triggers a redraw here; a fall leaves the icons
			// until UpdateStatus runs.
			if(headerMenu != null && m_drawHeart < headerMenu.GetHeart()){
				DrawHearts(headerMenu.GetHeart());
				m_drawHeart = headerMenu.GetHeart();
			}
		}
	}

    public void UpdateStatus()
    {
        if (this.m_StatusValue == null) {
            return;
        }

        ApiData.UserInfo user = UserDataManager.instance.Proxy.UserInfoData;
        if (user == null) {
            // With no user info, the whole widget is hidden.
            this.gameObject.SetActive(false);
            return;
        }

        switch (this.m_updatingStatus) {
            case StatusHandler.STATUS.Diamond:
                m_LastValue = user.diamond + user.free_diamond;
                break;
            case StatusHandler.STATUS.Coin:
                m_LastValue = user.coin;
                break;
            case StatusHandler.STATUS.Heart:
			// The icon list is built once, from the children of the first child whose name
			// contains "Hearts", in their order.
			if(hearts == null){
				SetupHearts();
			}
                m_LastValue = user.ext_heart; 
				DrawHearts(user.heart);
				m_drawHeart = user.heart;
                break;
        }
        m_StatusValue.Value = m_LastValue;
        m_StatusValue.SetAnime(true);
    }

	private void SetupHearts(){
		foreach(Transform child in this.transform){
			if(child.name.Contains("Hearts")){
				hearts = new List<GameObject>();
				foreach(Transform gridChild in child){
					hearts.Add(gridChild.gameObject);
				}
				break;
			}
		}
	}

	private void DrawHearts(int heart){
		if(hearts == null){
			return;
		}
		for(int i=0; i<hearts.Count;i++){
			// Example: heart = 3 shows the first three icons and hides the rest.
			hearts[i].SetActive((i+1 <= heart));
		}
	}
}

/*
 * Footer bar of shortcut buttons. Four of them change scenes through SceneDirector and one opens
 * the settings popup. Open and HideFooter only switch the whole object's active state, and
 * initialization is left to UIShareMenu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FooterShortcut : UIShareMenu {

    public override void Init(Dictionary<string, object> _Data = null, System.Action<object> _CallBackOnDone = null) {
        base.Init(_Data, _CallBackOnDone);
    }

	protected override void OnInitialized () {
        base.OnInitialized();
    }

    public void Open() {
        this.gameObject.SetActive(true);
    }

    public void HideFooter() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every scene button passes null as the second argument to NextScene. Only the target scene
    /// differs between these handlers.
    /// </summary>
    public void OnClick_btnHome() {
        SceneDirector.instance.NextScene(Scenes.MAIN, null);
    }

    public void OnClick_btnChara() {
        SceneDirector.instance.NextScene(Scenes.PARTYSELECT, null);
    }

    public void OnClick_btnGache() {
        SceneDirector.instance.NextScene(Scenes.GACHA, null);
    }

    public void OnClick_btnFriend() {
        SceneDirector.instance.NextScene(Scenes.FRIEND, null);
    }

    public void OnClick_btnOther() {
        UIManager.ShowPopup("PopupSetting");
    }
}

/*
 * Builds an avatar in stages driven by a coroutine: a subclass supplies the model, the resource
 * manager loads the view object and hands it to OnViewLoadDone, and then event handlers and a
 * state controller are attached. Update calls AvatarControlProcess only after every stage has
 * finished, so that method can rely on m_Model, m_View and m_StateControl being set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MasterData;

public abstract class AvatarControllerBase : MonoBehaviour {
    public AvatarType Type;
    public int Order;

    protected AvatarModel m_Model;
    protected AvatarView m_View;
    protected AvatarStateBase m_StateControl;

    protected List<AvatarEvent> m_Events;

    private bool m_IsMVCDone;
    private bool m_SetupDone;
    protected int m_Index;

    protected CommonModelParam m_Param;

    public void Init(int index) {
        m_Index = index;
        m_Param.normalize = true;
        StartCoroutine("InitInner");
    }

    public void Init(CommonModelParam param) {
        m_Param = param;
        StartCoroutine("InitInner");
    }

    public abstract void Request(AvatarStateBase.State req);

    IEnumerator InitInner() {
        SetupMVC();
        // OnViewLoadDone sets m_IsMVCDone when the view arrives, and this loop yields one frame at
        // a time until then, so events and the state controller are never attached to a missing
        // view.
        while(!m_IsMVCDone){
            yield return 0f;
        }
        // RegisterEvents has to fill m_Events before SetupEvents subscribes each entry to the
        // view.
        RegisterEvents();
        SetupEvents();

        SetupStateController();

        m_SetupDone = true;
    }

    void SetupMVC() {
        m_Model = CreateModelData();

        StaticMonoBehaviour<ResourceManager>.instance.SetupCharacterById(m_Model.data.id, m_Model.data.evolve, m_Model.data.flip, OnViewLoadDone);
    }

    void OnViewLoadDone(GameObject viewObj){
        // Position and scale are read before AddChild and Normalize change them, so they can be
        // restored below when normalize is off; that restore also overrides the COMMON size.
        var recP = viewObj.GetComponent<RectTransform>().anchoredPosition;
        var recS = viewObj.transform.localScale;
        UIUtil.AddChild(gameObject, viewObj);
        UIUtil.Normalize(viewObj);

        if(Type == AvatarType.COMMON){
            viewObj.transform.localScale = new Vector3(m_Param.size, m_Param.size, m_Param.size);
        }

        if(!m_Param.normalize){
            viewObj.GetComponent<RectTransform>().anchoredPosition = recP;
            viewObj.transform.localScale = recS;
        }

        // The component type is found by name: a model named Common gives CommonView.
        AddViewComponent(viewObj, Utility.StringToType(m_Model.data.name + "View"));

        // The controller's Order is added to the view's Order rather than replacing it.
        m_View.Order += Order;
        m_View.SetupModel(m_Model);

        m_IsMVCDone = true;
    }

    protected abstract AvatarModel CreateModelData();

    void AddViewComponent(GameObject viewObj, System.Type type) {
        m_View = viewObj.AddComponent(type) as BasicView;
    }

    protected abstract void RegisterEvents();

    void SetupEvents() {
        if (m_Events == null) {
            return;
        }
        var c = m_Events.Count;
        for (int i = 0; i < c; i++) {
            m_View.EventHandler += m_Events[i];
        }
    }

    void Update() {
        if (!m_SetupDone) {
            return;
        }

        AvatarControlProcess();
    }

    protected abstract void AvatarControlProcess();

    protected virtual void SetupStateController() {
        // The same naming rule applies here, so Common gives CommonStateControl.
        var clsName = m_Model.data.name + "StateControl";
        m_StateControl = Utility.StringToInstance<AvatarStateBase>(clsName);
        m_StateControl.TargetView = (BasicView)m_View;
        m_StateControl.AvType = Type;
    }

    void OnDestroy(){
        if(m_View != null){
            DestroyImmediate(m_View.gameObject, true);
        }
    }

    protected abstract void Release();
}

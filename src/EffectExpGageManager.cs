/*
 * Drives a level and experience gauge on top of ExpGageManager, adding a delayed start, a "+N"
 * gained-experience label and a level number that steps up. SetData records the old level, shows
 * it and the gain, then after 0.5 seconds passes the same values to the base SetData. Each time
 * the level-up image update starts, the level animation plays and a coroutine raises the shown
 * level by one and re-shows the level-up image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class EffectExpGageManager : ExpGageManager {

    public EffectExpGageManager():base()
    {
        
    }
    private Text getExp;
    private Animation ani_LvNum;

    private Text lvText;
    private int lv_old;

    /// <summary>
    /// Replaces the base Start without calling it; the level-up image starts hidden and white, and
    /// the gain label stays hidden until ShowAddExp.
    /// </summary>
    protected override void Start()
    {
        m_ImgLvUp.gameObject.SetActive(false);
        m_ImgLvUp.color = Color.white;

        getExp = Helper.FindChild<Text>(transform, "getExp");
        ani_LvNum = Helper.FindChild<Animation>(transform, "lv");
        lvText = ani_LvNum.GetComponent<Text>();
        getExp.gameObject.SetActive(false);
    }


    public void SetDataWithoutGetExpLable(TypeExp type, int lv, int exp)
    {
        this.lv_old = lv;
        lvText.text = lv.ToString();
        StartCoroutine(StartExpAni(type, lv, lv, exp, exp, false));
    }

    public override void SetData(TypeExp type, int lv_old, int exp_old)
    {
        SetData(type, lv_old, lv_old, exp_old, exp_old, false);
    }

    public override void SetData(TypeExp type, int lv_old, int lv_new, int exp_old, int exp_new, bool max)
    {
        this.lv_old = lv_old;
        lvText.text = lv_old.ToString();

        // Example: exp_old 120 and exp_new 340 show "+220".
        ShowAddExp(exp_new - exp_old);
        StartCoroutine(StartExpAni(type, lv_old, lv_new, exp_old, exp_new, max));
    }

    protected override void OnLevelUp()
    {
        AudioManager.PlayEffect(AudioConstants.SE(SE.RESULT_CHARA_LEVELUP), 1f, 128);
    }

    protected override void LvUpImage_OnUpdateStart()
    {
        ani_LvNum.Play();
        StartCoroutine(StartLvNumUpAni());
    }

    protected override void LvUpImage_OnUpdate()
    {

    }
    protected override void LvUpImage_OnUpdateEnd()
    {
    }


    IEnumerator StartExpAni(TypeExp type, int lv_old, int lv_new, int exp_old, int exp_new, bool max)
    {
        yield return new WaitForSeconds(0.5f);
        base.SetData(type, lv_old, lv_new, exp_old, exp_new, max);
    }

    IEnumerator StartLvNumUpAni()
    {
        yield return new WaitForSeconds(0.25f);
        lv_old++;
        lvText.text = lv_old.ToString();

        yield return new WaitForSeconds(0.45f);
        m_ImgLvUp.gameObject.SetActive(false);
        // Deactivating first makes the reactivation take effect even when the image is already
        // active.
        m_ImgLvUp.gameObject.SetActive(true);
        
    }
    private void ShowAddExp(int exp)
    {
        getExp.text = "+" + exp;
        getExp.gameObject.SetActive(true);
    }

}

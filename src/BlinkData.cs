/*
 * Maps motion types to blink parameters from a list set in the inspector, and falls back to a
 * shared static default.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlinkData : MonoBehaviour {
    [SerializeField]
    List<MotionBlinkParam> m_MotionBlinkList;
    Dictionary<MotionType, MotionBlinkParam> m_BlinkDataDict;

    public static MotionBlinkParam Default;

    public static void SetupDefault() {
        Default.MBColor = Color.black;
        Default.MBDuration = 0.5f;
        Default.MBDelay = 0.05f;
    }

    void Awake(){
        m_BlinkDataDict = new Dictionary<MotionType, MotionBlinkParam>();
        foreach(var v in m_MotionBlinkList){
            // If two entries share an MType, the later one in the list wins.
            m_BlinkDataDict[v.MType] = v;
        }
    }

    public MotionBlinkParam GetBlinkData(MotionType type){
        if(m_BlinkDataDict.ContainsKey(type)){
            return m_BlinkDataDict[type];
        }
        // Types not in the list get Default, which holds the black, 0.5 s, 0.05 s values once
        // SetupDefault has run.
        return Default;
    }
}

/*
 * Builds achievement rows from a prefab under content and keeps them in datas. CreateData is
 * virtual so subclasses can change how a row is made.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainingAchivementList : MonoBehaviour
{
    private const string PREFAB_PATH = "Prefabs/UI/Widget/AchivementData";

    [SerializeField]
    protected GameObject content;

    protected float itemHeight;
    protected List<TrainingAchivementData> datas = new List<TrainingAchivementData>();

    public virtual TrainingAchivementData CreateData(ApiData.TrainingAchivement data)
    {
        TrainingAchivementData newData = null;
        // Each call loads a new prefab instance and parents it under content. Init runs before
        // SetData so RectTransform is set. The row is then added to datas.
        newData = ResourceManager.LoadPrefab(PREFAB_PATH).GetComponent<TrainingAchivementData>();
        UIUtil.AddChild(content, newData.gameObject);
        newData.gameObject.SetActive(true);
        newData.Init();
        newData.SetData(data);
        datas.Add(newData);
        return newData;
    }
}

/*
 * Test harness that runs only in the scene named "HorEndlessList_Test". It initializes the first
 * HorEndlessList found with a click handler that only casts the data, then adds eight empty
 * CharaListItemData entries.
 */
using UnityEngine;

public class HorEndless_TestScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (Application.loadedLevelName == "HorEndlessList_Test")
        {
            var list = FindObjectOfType<HorEndlessList>();
            list.Init((item) =>
                {
                    CharaListItemData d = item.Data as CharaListItemData;
                });
            list.AddData(new CharaListItemData());
            list.AddData(new CharaListItemData());
            list.AddData(new CharaListItemData());
            list.AddData(new CharaListItemData());
            list.AddData(new CharaListItemData());
            list.AddData(new CharaListItemData());
            list.AddData(new CharaListItemData());
            list.AddData(new CharaListItemData());
        }
    }
}

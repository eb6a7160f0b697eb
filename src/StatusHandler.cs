/*
 * Singleton that overlays copies of the scene's Diamond, Coin and Heart status widgets above the
 * UI root. CloneStatus finds each widget by a tag equal to the enum name and clones it into a
 * container with a StatusUpdater. It then brings the container to the front and turns off its
 * buttons. RemoveStatus destroys the container. Opens and closes are counted in openFlag, so a
 * copy stays until every CloneStatus has a matching RemoveStatus. ALL fans out to the other
 * values.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StatusHandler : StaticMonoBehaviour<StatusHandler> {
    private const string ROOT_TAG = "UIRoot";

    /// <summary>
    /// Holds at most one container per status, so repeated opens reuse the existing copy.
    /// </summary>
    private Dictionary<STATUS, GameObject> m_StatusGOHolder = new Dictionary<STATUS, GameObject>();

    public enum STATUS {
        Diamond,
        Coin,
        Heart,
        ALL,
    }

    public bool IsExists(STATUS status) {
        return this.m_StatusGOHolder.ContainsKey(status);
    }

    /// <summary>
    /// Open count per status. It is raised on every clone request, including when the copy already
    /// exists.
    /// </summary>
    private Dictionary<STATUS, int> openFlag = new Dictionary<STATUS, int>();

    public void CloneStatus(STATUS status, int newValue = -1) {
        if (status == STATUS.ALL) {
            // The loop stops when it reaches ALL, so it relies on ALL being the last enum value;
            // any value added after it would be skipped.
            foreach (STATUS sta in Enum.GetValues(typeof(STATUS))) {
                if (sta == STATUS.ALL) {
                    break;
                }
                CloneStatusInternal(sta, newValue);
            }
        }
        else {
            CloneStatusInternal(status, newValue);
        }

    }

    private void CloneStatusInternal(STATUS status, int newValue = -1) {
        if (status == STATUS.ALL) {
            return;
        }

        // The count rises before the existence check, so two opens need two removes.
        AddOpenFlag(status);

        if (IsExists(status)) {
            return;
        }

        // Needs objects tagged "Diamond", "Coin" or "Heart" matching the enum name, plus one
        // tagged UIRoot.
        var sourceObj = GameObject.FindGameObjectWithTag(status.ToString());
        var rootObj = GameObject.FindGameObjectWithTag(ROOT_TAG);
        var statusItem = ResourceManager.ClonePrefab(sourceObj);
        var up = statusItem.AddComponent<StatusUpdater>();
        up.SetStatus(status, newValue);
        var container = new GameObject("Container");
        UIUtil.AddChildNoDeltaReset(container, statusItem, false);
        // The container is attached under the root at offset (0, 430, 0).
        UIUtil.AddChild(rootObj, container, 0f, 430f, 0f);
        UIUtil.Foremost(container);
        HaltButton(container);
        m_StatusGOHolder[status] = container;
    }

    public void UpdateStatus(STATUS status) {
        if (status != STATUS.ALL) {
            UpdateStatusInternal(status);
        }
        else {
            foreach (STATUS sta in Enum.GetValues(typeof(STATUS))) {
                if (sta == STATUS.ALL) {
                    break;
                }
                UpdateStatusInternal(sta);
            }
        }
    }

    private void UpdateStatusInternal(STATUS status) {
        if (this.m_StatusGOHolder.ContainsKey(status)) {
            var up = m_StatusGOHolder[status].GetComponentInChildren<StatusUpdater>();
            up.UpdateStatus();
        }
    }

    public void RemoveStatus(STATUS status) {
        if (status == STATUS.ALL) {
            foreach (STATUS sta in Enum.GetValues(typeof(STATUS))) {
                if (sta == STATUS.ALL) {
                    break;
                }
                RemoveStatusInternal(sta);
            }
        }
        else {
            RemoveStatusInternal(status);
        }
    }

    private void RemoveStatusInternal(STATUS status) {
        if (!IsCanClose(status)) {
            return;
        }
        if (this.m_StatusGOHolder.ContainsKey(status)) {
            GameObject.Destroy(this.m_StatusGOHolder[status]);
            this.m_StatusGOHolder.Remove(status);
        }
    }

    private void HaltButton(GameObject go) {
        if (go == null) {
            return;
        }

        // Only direct children of the container are checked, which here is just the cloned item
        // itself.
        foreach (Transform t in go.transform) {
            if (t.GetComponent<EffectButton>() != null) {
                t.GetComponent<EffectButton>().SetActive(false);
            }
        }
    }

    private void AddOpenFlag(STATUS status) {
        if (!openFlag.ContainsKey(status)) {
            openFlag[status] = 1;
        }
        else {
            openFlag[status]++;
        }
    }

    /// <summary>
    /// Example: opened twice, the first remove drops 2 to 1 and returns false, and the second drops
    /// 1 to 0 and returns true. A remove with no prior open sets 0 and returns true, and the count
    /// never goes below zero.
    /// </summary>
    private bool IsCanClose(STATUS status) {
        if (!openFlag.ContainsKey(status)) {
            openFlag[status] = 0;
        }
        else {
            openFlag[status]--;
        }

        if (openFlag[status] < 0) {
            openFlag[status] = 0;
        }

        if (openFlag[status] > 0) {
            return false;
        }
        return true;
    }

}

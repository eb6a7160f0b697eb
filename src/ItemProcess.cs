using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パズル中のアイテムボタン. The button with id 0 is the hammer: while it is selected, a touched
/// piece is destroyed.
/// </summary>
public class ItemProcess : MonoBehaviour
{
	[System.Serializable]
	public class ItemButton
	{
		public int id;
		public bool isSelected;
	}

	[SerializeField]
	private List<ItemButton> m_ItemButtons;

	public ItemButton GetItemButtonById(int id)
	{
		return m_ItemButtons == null ? null : m_ItemButtons.Find(x => x.id == id);
	}
}

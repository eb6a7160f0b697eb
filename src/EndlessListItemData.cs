/*
 * Base item data; GetID returns -1 unless a subclass overrides it.
 */
using UnityEngine;

public class EndlessListItemData
{
	public virtual int GetID ()
	{
		return -1;
	}
}

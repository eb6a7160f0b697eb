/*
 * An empty BasicView subtype that CommonStateControl casts its target view to.
 */
using UnityEngine;

public class CommonView : BasicView
{
}

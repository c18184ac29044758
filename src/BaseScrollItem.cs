/*
 * Abstract base for scroll list items: subclasses draw a data object in UpdateItem, and ClickItem
 * passes an int to listeners.
 */
using UnityEngine;
using System;

public abstract class BaseScrollItem : BaseMonoBehaviour
{
    [HideInInspector]
    public System.Action<int> ClickItem;

    [HideInInspector]
    public int m_InfoIndex;
    [HideInInspector]
    public int m_ItemType;

    public abstract void UpdateItem(object item);
    public virtual void DisableBtn()
    {

    }
}

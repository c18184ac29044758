/*
 * Keeps per-name queues of inactive pooled objects under a singleton component and tracks which
 * ones are handed out. Subclasses fill pools by calling CreateSet, which makes sure the dictionary
 * exists and picks a parent, and then AddPoolItems, which makes copies keyed by the source
 * object's name. PopObject takes an inactive item and records it in ActiveObjects. Push
 * deactivates an item, resets it and requeues it by its own name. DestroyPoolObjects destroys
 * every child object and empties all queues.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// @ 싱글톤으로 만들어서 가지고 오는 방식 플러스 풀링
/// 싱글톤으로 만들어서 가지고 오는 방식을 기본으로, 풀 형태의 매니저는 계속 남겨둔다.
/// 형태가 비슷하겠지만, 이렇게 분리하여서 사용
/// </summary>
public class PoolManager<T> : SingletonObject<T> where T : PoolManager<T>
{
    /// <summary>
    /// Keyed by object name. Push and PopObject reach a queue only when its key equals the pooled
    /// object's name.
    /// </summary>
    protected Dictionary<string, SimpleQue<PoolObject>> m_PoolStack;
    public List<PoolObject> ActiveObjects
    {
        get
        {
            // Created on first access, so callers never get null.
            if (m_AcctiveObjects == null)
                m_AcctiveObjects = new List<PoolObject>();
            return m_AcctiveObjects;
        }
    }
    protected List<PoolObject> m_AcctiveObjects;
    protected float m_ParentSpeed;
    protected bool isNotCheck = false;
	/// <summary>
	///  풀을 채우는 함수 - 추가 할 떄
	/// </summary>
    /// <param name="count">개수 -오브젝트 영구인지 순간 사라짐의 여부등에 따라서 개수가 정해진다.</param>
    protected virtual int CreatePoolItems(RESOURCETYPE resource_type, int count = 1, Transform parent = null, string containName = null)
    {
		// The base version creates nothing and reports zero items; subclasses override it.
		return 0;
    }

    /// <summary>
    ///  생성 할 오브젝트를 한개 만듭니다.
    /// </summary>
    /// <param name="parent"></param>
    public void CreatePoolItem(Transform parent)
    {
        CreateSet(parent);
    }

    /// <summary>
    /// 해당 아이템을 만들고, 스택에 준비 시킵니다.
    /// </summary>
    /// <param name="parent"></param>
    protected Transform CreateSet(Transform parent)
    {
		// Must run before AddPoolItems or CreateStackPush, which use m_PoolStack without creating
		// it.
		if (m_PoolStack == null) {
			m_PoolStack = new Dictionary<string, SimpleQue<PoolObject>> ();
		}

		// A null parent puts new items under this manager, and DestroyPoolObjects later removes
		// them from there.
		if (parent == null) {
			parent = this.transform;
		}
        return parent;
    }


    /// <summary>
    /// 풀 공간 커패서티를 늘려주는 기능
    /// </summary>
    /// <param name="count"></param>
    /// <param name="parent"></param>
    /// <param name="ob"></param>
    protected void AddPoolItems(int count, Transform parent, Object ob)
    {
		if(!m_PoolStack.ContainsKey(ob.name))
		{
			 m_PoolStack.Add(ob.name,new SimpleQue<PoolObject>());
		}
		// Copies without a PoolObject component are skipped, so the queue may gain fewer than
		// count items.
		for(int i = 0 ; i < count ; i++)
		{
			PoolObject no = CreateObjects(ob,parent);
			if(no == null)
				continue;
			m_PoolStack[ob.name].Push(no);
		}
    }

    private PoolObject CreateObjects(Object ob,Transform parent)
    {
		// ResourceManager.InstantiateObject also reapplies shaders on the copy.
		var create_ob =  SingletonObject<ResourceManager>.Instance.InstantiateObject<GameObject>(ob);
        //자식에 배치
        Utility.MoveChildObject(parent, create_ob.transform, true, true);
        // 비활성화
        create_ob.SetActive(false);
        PoolObject comp = create_ob.GetComponent<PoolObject>();
        // A copy without PoolObject cannot be pooled, so it is destroyed straight away.
        if(comp == null)
        {
            Destroy(create_ob);
            return null;
        }
        comp.m_Cur = comp;
        return comp;
    }


    
    public PoolObject PopObject(string key, bool isActive = true)
    {
        // Returns null for an empty key, an unknown key or an empty queue instead of throwing.
        if (string.IsNullOrEmpty(key) || null == m_PoolStack || !m_PoolStack.ContainsKey(key))
        {
            return null;
        }
        var queue = m_PoolStack[key];
        if (queue == null || queue.Count == 0)
        {
            return null;
        }
        // Any exception while popping or activating is logged together with the pool count and the
        // key, and null is returned.
        try
        {
            var res = BasePopObject(queue);
            res.SetActive(isActive);
            ActiveObjects.Add(res);
            return res;
        }
        catch (System.Exception ex)
        {
            Debug.Log(m_PoolStack.Count);
            Debug.Log(key);
            Debug.Log(ex);
            return null;
        }
    }

	private PoolObject BasePopObject(SimpleQue<PoolObject> queue)
	{
        var result = queue.Pop();
        // An item still active in the hierarchy is already in use. It is recorded in ActiveObjects
        // and skipped, and popping goes on with the next item.
        if (result.gameObject.activeInHierarchy)
        {
            if (!ActiveObjects.Contains(result))
            {
                ActiveObjects.Add(result);
            }
            return BasePopObject(queue);
        }
        else
        {
            return result;
        }
	}
    // 없으면 정기 오브젝트, 강제 스택화 시키는 함수 
    public void CreateStackPush(PoolObject go ,bool isBase = true, bool isRot = false)
    {
        if (go == null)
            return;
        string key = go.name;
        // Unlike Push, an unknown name gets a new queue first, so the object is always accepted.
        if (!m_PoolStack.ContainsKey(key))
        {
            m_PoolStack.Add(key, new SimpleQue<PoolObject>());
        }
        Push(go, isBase, isRot);
    }
	/// <summary>
    /// 아이템을 스택에 푸시
	/// </summary>
	/// <param name="go"></param>
	public virtual void Push(PoolObject go, bool isBase = true, bool isRot = false , bool isRemove = true)
	{
        if(go == null)
            return;
        string key = go.name;
        // An object whose name has no queue is left untouched and is not even deactivated.
        if (string.IsNullOrEmpty(key) || !m_PoolStack.ContainsKey(key))
        {
                return;
        }
        go.SetActive(false);
        // isBase zeroes velocity on a non-kinematic rigidbody and resets the local position; isRot
        // also resets the local rotation.
        if (isBase)
        {
            if (go.rigidbody != null)
            {
                if (
                     (go.rigidbody.isKinematic == false))
                    go.rigidbody.velocity = Vector3.zero;
            }
            Transform tr = go.transform;

            tr.localPosition = Vector3.zero;
            if (isRot)
                tr.localRotation = Quaternion.identity;
        }
        // AllPush passes false here because it is iterating ActiveObjects and clears the list
        // afterwards.
        if (isRemove)
            ActiveObjects.Remove(go);

        m_PoolStack[key].Push(go);
        
	}
    public void AllPush(string key)
    {
        // The key must already exist, because the dictionary indexer throws otherwise. Items are
        // only deactivated and stay in the queue, and ActiveObjects is not changed.
        SimpleQue<PoolObject> queue = m_PoolStack[key];
        for(int i = 0 ; i < queue.Count ; i ++)
        {
            queue[i].SetActive(false);
        }
    }
    public void AllPush()
    {
        for (int i = 0 ; i < ActiveObjects.Count ; i ++)
        {
            Push(ActiveObjects[i], true, true, false);
        }
        ActiveObjects.Clear();
    }
    public void DestroyPoolObjects()
    {
        // Inactive children are included, so queued items are destroyed too. The manager's own
        // transform is also in the result and is skipped.
        Transform[] tr = GetComponentsInChildren<Transform>(true);
		if(tr != null)
        {
			for(int i = 0 ; i < tr.Length ; i ++)
            {
				if(tr[i] != transform)
                {
                   Destroy(tr[i].gameObject);
                }
            }
        }
        if (null != m_PoolStack)
        {
            var enumerator = m_PoolStack.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var queue = enumerator.Current.Value;
                queue.Clear();
            }
            m_PoolStack.Clear();
        }        
	}
}

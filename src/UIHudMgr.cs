/*
 * Lazily created holder of a pool of bubbles. The first access to instance spawns the UI/UIHudMgr
 * prefab under the UI camera, Awake gathers and closes the child bubbles, and ShowText opens the
 * first closed one.
 */
using UnityEngine;

public class UIHudMgr : MonoBehaviour {
	public static UIHudMgr m_instance;

	public UIHudBubble[] bubble;

	public static UIHudMgr instance{
		get{
			if( m_instance == null ){
				GameObject uiCamera = GameObject.Find( "UI Root/Camera" );
				GameObject go = ResUtil.CreateGameObject( "UI/UIHudMgr" , uiCamera.transform );
				go.name = "UIHudMgr";
				m_instance = go.GetComponent<UIHudMgr>();
			}
			return m_instance;
		}
	}
	
	void Awake () {
		bubble = transform.GetComponentsInChildren<UIHudBubble>();
		for( int i = 0 ; i < bubble.Length ; ++i )
		{
			if( bubble[i] == null )
				continue;
			
			bubble[i].Close();
		}
	}

	public void AddShowText( Transform _target , string _text )
	{
		ShowText( _target , _text );
	}
	
	/// <summary>
	/// If every bubble is already open, the text is dropped.
	/// </summary>
	public void ShowText( Transform _target , string _text )
	{
		for( int i = 0 ; i < bubble.Length ; ++i )
		{
			if( bubble[i] == null )
				continue;

			if( bubble[i].isOpen )
				continue;

			bubble[i].Open ( _target , _text );
			break;
		}
	}

	/// <summary>
	/// Clearing m_instance lets the next instance access create a fresh manager.
	/// </summary>
	public void DestroyPoolObjects()
	{
		Destroy( gameObject );
		m_instance = null;
	}
}

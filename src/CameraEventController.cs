/*
 * Shakes and zooms the main camera. The Instance property finds or adds this component on
 * Camera.main, and Awake registers a controller already placed in the scene and builds two
 * nine-step offset tables. StartShake saves a base Position and an end time, then the Shaking
 * coroutine steps through the tables until that time passes or StopShake clears m_isShake. It then
 * restores the base position and runs the callback. StartZoom sets orthographicSize at once, or
 * eases it linearly over time through ZoomEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraEventController : BaseMonoBehaviour {

	// 連続アクセス用
	private static CameraEventController m_Instance;
	public static CameraEventController Instance {
		get {
			// Resolves the controller lazily from Camera.main and adds the component if it is
			// missing, so a caller gets an instance whenever a main camera exists.
			if( m_Instance == null ) {
				GameObject obj = Camera.main.gameObject;
				m_Instance = obj.GetComponent<CameraEventController>();
				if ( m_Instance == null ) {
					m_Instance = obj.AddComponent<CameraEventController>();
				}
				m_Instance.m_Cam = Camera.main;
			}
			return m_Instance;
		}
	}

	// 振動OnOff
	[SerializeField]
	public bool m_isVibration	= true;
	[SerializeField]
	public float ShakeInterval;				// どんだけはやく振動するか
	[SerializeField]
	public float m_ShakeScale	= 5.0f;

	private Camera	m_Cam;
	private List< float > m_ShakeDeltasX;	// パターン1
	private List< float > m_ShakeDeltasY;	// パターン2

	private Vector3	m_vecBasePos;
	private bool	m_isShake;
	private float	m_fEndTime;

	void Awake() {
		// Only the first instance claims the static slot, and it reads m_Cam from the Camera on
		// its own object.
		if ( m_Instance == null ) {
			m_Instance = this;
			m_Cam = GetComponent< Camera >();
		}
		// 振動パターン1
		float[] dx1 = { 0, -0.009f,  0.009f,
						0, -0.009f,  0.009f,
						0, -0.009f,  0.009f };
		// 振動パターン2
		float[] dy1 = { -0.005f,  0.005f,  0,
						-0.005f,  0.005f,  0,
						-0.005f,  0.005f,  0 };
		
		// Shaking reads both tables with the same index, so they must keep the same length.
		m_ShakeDeltasX = new List<float>(dx1);
		m_ShakeDeltasY = new List<float>(dy1);
	}

	// カメラに関するイベントのスタート時呼び出し
	public void StartShake( float shakeTime = 0.5f, System.Action callback = null ) {
		// A call made during a shake is ignored, so it neither extends the end time nor moves the
		// base position.
		if( m_isShake ){
			return;
		}
		float endTime = Time.time + shakeTime;
		// m_fEndTime only ever moves later here; StopShake and the end of Shaking reset it to 0.
		if ( m_fEndTime < endTime ){
			m_fEndTime = endTime;
		}

		m_vecBasePos = Position;
		m_isShake = true;
		StartCoroutine( Shaking( callback ) );
	}
	
	// カメラに関するイベントのおわり呼び出し
	public void StopShake() {
		if( m_isShake ){
			m_isShake = false;
			m_fEndTime = 0;
		}
	}

	// 振動
	private IEnumerator Shaking( System.Action callback ) {
		int	restNum	= m_ShakeDeltasX.Count;
		int	idx		= 0;
		Vector3 addPos = Vector3.zero;
		WaitForSeconds wait = new WaitForSeconds(ShakeInterval);
		while ( m_isShake ) {
			// While the game is paused, the coroutine waits frame by frame without moving the
			// camera or advancing the index.
			if (Time.timeScale == 0){
				yield return null;
				continue;
			}
			
			// The offset is the table entry times m_ShakeScale. At index 1 with a scale of 5 this
			// gives (-0.045, 0.025) from the base position.
			addPos = Vector3.right * m_ShakeDeltasX[idx] + Vector3.up *  m_ShakeDeltasY[idx];
			Position = m_vecBasePos + (addPos *　m_ShakeScale);
						
			if( m_isVibration ){
				// 振動させるよ
				SingletonObject<SystemManager>.Instance.Vibration();
			}
						
			if ( ShakeInterval == 0.0f ){
				yield return null;
			} else {
				yield return wait;
			}
			// The index wraps at the table length, so with nine entries it goes from 8 back to 0.
			idx	= (idx + 1) % restNum;
			
			if( m_fEndTime < Time.time ){
				break;
			}
		}
		
		// This runs both when time runs out and when StopShake ends the loop, so the camera always
		// returns to the saved position.
		Position = m_vecBasePos;
		m_isShake = false;
		m_fEndTime = 0;
		if( callback != null ){
			callback();
		}
		yield break;
	}

	
	//-----------------------------
	// 拡大縮小
	public void StartZoom(float zoom_time = 0.0f, float? end_zoom = null ){
		float zoom = ((end_zoom != null) ? ((float)end_zoom) : 11.0f);
		// A time of zero or less applies the size immediately, which also keeps ZoomEvent from
		// dividing by zero. The default target is 11.
		if(zoom_time > 0.0f){
			StartCoroutine(ZoomEvent(zoom_time, zoom));
		}
		else{
			m_Cam.orthographicSize = zoom;
		}
	}
	
	private IEnumerator ZoomEvent(float zoom_time, float end_zoom){
		float sum_time = 0.0f;
		float first_zoom = m_Cam.orthographicSize;
		while( sum_time < zoom_time ){
			yield return null;
			sum_time += Time.deltaTime;
			// A linear blend from the starting size. Zooming from 10 to 11 over 1 s gives 10×0.75
			// + 11×0.25 = 10.25 at 0.25 s.
			m_Cam.orthographicSize  = (first_zoom * (zoom_time - sum_time) / zoom_time) + (end_zoom * sum_time / zoom_time);
		}
		// When sum_time overshoots zoom_time, the last pass lands past end_zoom, so the exact
		// target is set here.
		m_Cam.orthographicSize = end_zoom;
		yield break;
	}
}

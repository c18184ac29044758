/*
 * Sets up the stage for a match. Awake publishes this controller as BaseMode.m_Ground. Init loads
 * the background and ground skeletons for the current league grade, sizes the moving floor,
 * applies the safe-area viewport and initialises each wall from the rule's wall data. Walls and
 * goal posts are exposed to other code, and OnTurnStartEvent releases every wall's lock when a
 * turn starts.
 */
using UnityEngine;
using System.Collections.Generic;


public class GroundController : BaseMonoBehaviour {
	[SerializeField]
	private List<Wall> m_Walls;

	[SerializeField]
	List<Goal> m_GoalPosts;

	// ▼ 背景、グラウンド
	[SerializeField]
	private SkeletonAnimation m_Stage_BG;
	[SerializeField]
	private SkeletonAnimation m_Stage_Ground;

	[SerializeField]
	tk2dTiledSprite			m_TiledSprite;	// 移動床

	public Camera			m_Cam;

	//. Getterプロパティ

	public List<Wall> Walls { get {
			return m_Walls;
		} }

	public List<Goal> GoalPosts { get {
			return m_GoalPosts;
		} }

	//.  ライフサイクル
	void Awake() {
		/// m_Groundは、ここ以外でセットしちゃダメぜったい。
		BaseMode.m_Ground = this;
	}
	
	// グラウンドの中心座標を返す
	public Vector3 GroundCenter (){
		return m_Stage_Ground.Position;
	}

	// 開始時の初期化
	public void Init() {
		GroundInit();
		// The floor covers 1.5 times the screen size in pixels, so 1920×1080 becomes 2880×1620.
		m_TiledSprite.dimensions = new Vector2(Screen.width, Screen.height) * 1.5f;

		// カメラの描画領域設定
		Rect? safeArea = SingletonObject<SystemManager>.Instance.m_SafeAreaViewPort;
		// Without a safe area, the camera keeps its existing rect.
		if(safeArea != null){
			m_Cam.rect = ((Rect)safeArea);
		}

		// ▼ 壁の位置
		wallinfo wallData = Singleton<DataManager>.Instance.GetWallData(BaseMode.m_Rule.wall_id);
		// With no wall data for the rule's wall_id, the walls are left untouched.
		if (wallData == null) {
			return;
		}
		for (int i = 0; i < m_Walls.Count; ++i) {
			m_Walls[i].Init_wall(wallData);
		}
	}

	//. ヘルパー
	void GroundInit() {
		// The grade is formatted with two digits, so grade 3 loads stage03_bg and stage03_ground.
		int defaultStage = BaseMode.m_Rule.league_grade; 
		// 背景	// xx_bg
		SetAninmation(m_Stage_BG, string.Format( "stage{0:00}_bg", defaultStage ));

		// グラウンド // xx_ground
		SetAninmation(m_Stage_Ground, string.Format( "stage{0:00}_ground", defaultStage ));
	}

	//.  ヘルパー
	void SetAninmation(SkeletonAnimation ani, string resource_key) {
		ani.skeletonDataAsset = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset(resource_key);
		ani.Reset();
		ani.loop			= true;
		ani.AnimationName	= "loop";
	}

	//. 開始時
	public void GoalPostAnimation(int idx, GoalPostAniamtion animationName) {
		// idx must be a valid index into m_GoalPosts.
		m_GoalPosts[idx].SetAnimationTrigger(animationName);
	}

	// ターン開始
	public void OnTurnStartEvent() {
		for( int cnt = 0; cnt < m_Walls.Count; ++cnt ){
			m_Walls[cnt].ReleaseLock();
		}
	}
}

using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;



/// <summary>
/// 상점의 상품 및 이벤트 관리 정보. 클래스 고나리의 편의를 위해 범주가 확실한 상품들은 세분화 한다.
/// 최상위 클래스로 상품 이벤트는 이곳에서 관리
/// </summary>
public class shopinfo {

	public shopinfo() {
	}

	/// <summary>
	/// Goes through the virtual init, so subclasses add their own fields.
	/// </summary>
	public shopinfo( JSONNode node , CostType _type ) {
		init( node , _type );
	}

	/// <summary>
	/// 피를 실제로 사용하는 캐시는 별도로 관리하도록 한다.
	/// </summary>
	/// <param name="node">Node.</param>
	static public shopinfo CreateShopinfo( JSONNode node ) {
		if( node == null ) {
			return null;
		}

		CostType type = (CostType)( node["shop_item_sell_type"].AsInt );
		switch( type ) {
			case CostType.CASH: {
				return new PaymenetShopinfo( node , type );
			}
			default: {
				//에너지, 골드, 젬
				return new shopinfo( node , type );
			}
		}
	}

	/// <summary>
	/// Sell type comes from the caller, not from the node, so the factory's reading is the one that
	/// is kept.
	/// </summary>
	public virtual void init( JSONNode node , CostType _type  ) {
		//기본정보
		id			    = node["shop_item_id"].AsInt;
		item_name	    = node["shop_item_name"].Value;
		l_grade		    = node["shop_item_l_grade"].AsInt;
		group_type	    = (ShopGroup)(node["shop_group_type"].AsInt);
		display_order	= node["shop_item_display_order"].AsInt;

		//상품 리스트( 원시 데이터는 int로 형변환 되지만 ??? 내부적으로 관리하는 자료형에 맞게 변경 형 변환이 자주 발생할 수 있음)
		item_type	= Utility.GetSplit<CostType>( node["shop_item_type"].Value , ',' );
		item_id		= Utility.GetSplit<ushort>( node["shop_item_type_id"].Value , ',' );
		item_amount	= Utility.GetSplit<int>( node["shop_item_amonut"].Value , ',' );
		
		//아이템 판매 가중치
		weight	= node["shop_item_weight"].AsInt;

		//판매 화폐 단위
		sell_type	= _type;

		//판매 가격
		sell_price	= node["shop_item_sell_price"].AsInt;

		//한시적 판매 시작 날짜
		start_date	= node["shop_item_start_date"].AsDateTime;

		//한시적 판매 끝나는 날짜
		end_date	= node["shop_item_end_date"].AsDateTime;

		//한시적 판매 시작 시간
		start_hour	= node["shop_item_start_hour"].AsInt;

		//한시적 판매 지속 시간( 분 )
		duration	= node["shop_item_duration"].AsInt;

		//한시적 판매 반복 주기( 분 )
		interval	= node["shop_item_interval"].AsInt;

		//한시적 판매 우선 순위
		priority	= node["shop_item_priority"].AsInt;

		//표시 스프라이트
		display_sprite	= node["shop_item_display_sprite"].Value;

		//옵션 표시
		show_option	= node["shop_item_show_option"].AsInt == 1;
	}

	public int id {
		get;
		protected set;
	}

	public string item_name {
		get;
		protected set;
	}

	public int l_grade {
		get;
		protected set;
	}

	public ShopGroup group_type {
		get;
		protected set;
	}

	public int display_order {		
		get;
		protected set;
	}

	public List<CostType> item_type {
		get;
		protected set;
	}

	public List<ushort> item_id {
		get;
		protected set;
	}

	public List<int> item_amount {
		get;
		protected set;
	}

	public int weight {
		get;
		protected set;
	}

	public CostType sell_type {
		get;
		protected set;
	}

	public int sell_price {
		get;
		protected set;
	}

	public DateTime start_date {
		get;
		protected set;
	}

	public DateTime end_date {
		get;
		protected set;
	}

	public int start_hour {
		get;
		protected set;
	}

	public int duration {
		get;
		protected set;
	}

	public int interval {
		get;
		protected set;
	}

	public int priority {
		get;
		protected set;
	}

	public string display_sprite {
		get;
		protected set;
	}

	public bool show_option {
		get;
		protected set;
	}

	/// <summary>
	/// The base class formats the numeric price. The cash subclass instead returns a string it
	/// stores.
	/// </summary>
	public virtual string sell_price_string {
		get {
			return Utility.castCashRest( sell_price );
		}
	}

	public override string ToString() {
		return string.Format( "ID : {0}", id);
	}
}

public class PaymenetShopinfo : shopinfo {
	public PaymenetShopinfo() {
	}

	/// <summary>
	/// The base constructor runs first but does nothing here, so init runs only once.
	/// </summary>
	public PaymenetShopinfo( JSONNode node , CostType _type ) {
		init( node , _type );
	}

	public override void init( JSONNode node , CostType _type  ) {
		base.init( node , _type );
		// The default formatted price is set first. SetSellPrice can replace it later with the
		// price string from the market.
		str_sell_price = Utility.castCashRest( sell_price );

		//상품 정보 등록
		productId = node["product_name"].Value;
		// Registers this item with AlvaraManager during construction, so every new cash item is
		// sent to that manager.
		SingletonObject<AlvaraManager>.Instance.SetSellPrice( this );
	}

	public void SetSellPrice( string _price ) {
		str_sell_price = _price;
	}

	/// <summary>
	/// 마켓 식별 아이디 
	/// </summary>
	public string productId {
		get;
		protected set;
	}

	/// <summary>
	/// 상품 화폐 단위
	/// </summary>
	private string str_sell_price {
		get;
		set;
	}

	public override string sell_price_string {
		get {
			return str_sell_price;
		}
	}

	public override string ToString() {
		return string.Format( "ID : {0}, productId : {1}, sell : {2}", id, productId, str_sell_price);
	}
}

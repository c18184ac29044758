/*
 * Fills one season-reward row with the rank range, two goods amounts, oven icons and the season
 * medal. The data comes either from a SeasonReward or from a JSON array of rewards. Reward types 1
 * and 2 set the first and second goods labels, 7 turns on oven sprites and 14 sets the medal.
 * Other types are ignored.
 */
using UnityEngine;

public class RankRewardItem : BaseMonoBehaviour {

    [SerializeField]
    private UISprite m_SeasonMedal;
    [SerializeField]
    private UILabel m_RankRange;
    [SerializeField]
    private UISprite[] m_Reward_ovens;
    [SerializeField]
    private UILabel[] m_Reward_goods;

    void Start () {
	
	}

    public void SetInfo(SeasonReward data) {
        // Equal bounds show one number, such as "3". Otherwise the label shows a range such as
        // "4~10".
        m_RankRange.text = data.minRank == data.maxRank ? data.minRank.ToString() : string.Format("{0}~{1}", data.minRank, data.maxRank);

        int oven_index = 0;
        for (int i=0; i<data.list.Count; i++) {
            int reward_type = data.list[i].reward_type;
            uint goodsId = data.list[i].goods_id;
            int value = data.list[i].value;

            switch (reward_type) {
                case 1:
                    m_Reward_goods[0].text = value.ToString();
                    break;
                case 2:
                    m_Reward_goods[1].text = value.ToString();
                    break;

                case 7:

                    // value becomes an end index past the ovens already lit, so several type-7
                    // rewards fill consecutive slots. For example, values 2 then 1 light slots 0–1
                    // and then slot 2, up to the array's length.
                    value += oven_index;

                    for (int j = oven_index; j < value && j < m_Reward_ovens.Length; j++, ++oven_index) {
                        m_Reward_ovens[j].SetActive(true);
                        m_Reward_ovens[j].spriteName = SpriteName.Oven((OvenType)(byte)goodsId);
                    }
                    break;
                case 14:
                    string seasonMedalName;
                    m_SeasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(goodsId, out seasonMedalName));
                    m_SeasonMedal.spriteName = seasonMedalName;
                    break;
            }
        }
    }

	public void SetInfo(SimpleJSON.JSONNode node, string rankRange) {
		
		m_RankRange.text = rankRange;

		for (int ii = 0; ii < node.Count; ++ii ) {
			int reward_type = node[ii]["reward_type"].AsInt;
			int value = node[ii]["value"].AsInt;
			uint goodsId = node[ii]["goods_id"].Asuint;

			switch(reward_type) {
				case 1:
					m_Reward_goods[0].text = value.ToString();
					break;
				case 2:
					m_Reward_goods[1].text = value.ToString();
					break;
				case 7:
					// Unlike the other overload, this one always starts at slot 0. Each type-7
					// entry fills slots from the start, up to value or the array's length.
					for (int i = 0; i < value && i < m_Reward_ovens.Length; i++) {
						m_Reward_ovens[i].SetActive(true);
						m_Reward_ovens[i].spriteName = SpriteName.Oven((OvenType)(byte)goodsId);
					}
					break;
                case 14:
                    string seasonMedalName;
                    m_SeasonMedal.SetActive(Singleton<DataManager>.Instance.GetSeasonMedalName(goodsId, out seasonMedalName));
                    m_SeasonMedal.spriteName = seasonMedalName;
                    break;
            }
		}
	}
}

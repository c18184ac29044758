/*
 * Spawns a named effect at the position of an object whose layer matches one of the configured
 * collision types, and picks the effect's Spine skin from the first show argument.
 * OnCollisionEnter2D walks m_collTypeList in order and shows at most one effect per collision.
 * ShowEffectObject sets the skin before the base class starts playback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 충돌 시 이펙트를 보여주는 이펙트 스크립트.
/// 콜라이더에 닿은 오브젝트가 지정한 충돌 타입에 해당하면
/// 그 위치에 충돌 이펙트를 보여줌.
/// </summary>
public class CollisionEffect : EffectBehaviour
{
    [SerializeField]
    string m_coll_effect_name;

	[SerializeField]
	List<CollisionObjectType> m_collTypeList;

    const CollisionObjectType cookie = CollisionObjectType.cookie;

    public override void ShowEffectObject(Transform _parent, Action end_action, params System.Object[] args)
    {
        if (m_Type == EffectType.SpineAnimation)
        {
            // For Spine effects args[0] must be present. The skin name is stored only when the
            // skeleton data contains it, and the Reset in the base playback then applies any skin
            // other than "default".
            Spine.Skin design_skin = m_EffectAnimation.state.Data.skeletonData.FindSkin(args[0].ToString());
            if (design_skin != null)
            {
                m_EffectAnimation.initialSkinName = args[0].ToString();
            }
        }

        base.ShowEffectObject(_parent, end_action, args);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision == null || m_collTypeList == null)
        {
            return;
        }

        int layer = collision.gameObject.layer;

        for (int i = 0; i < m_collTypeList.Count; i++)
        {
            var coll_type = m_collTypeList[i];
            if (BaseMode.CheckCollisionObjectType(layer, coll_type) == false)
            {
                continue;
            }

            //피해주는 콜라이더 타입인데 오브젝트 팀이 터지는 타입과 맞지 않은경우에는 생략
            if (coll_type.CheckEnum(cookie) == true && SingletonObject<GameManager>.Instance.isDamagedTeam(layer) == false)
            {
                continue;
            }

            // The effect appears at the other object's transform position, not at the contact
            // point. The break stops the loop after the first matching type.
            SingletonObject<EffectManager>.Instance.ShowEffect(m_coll_effect_name, collision.transform.position);
            break;
        }
    }
}

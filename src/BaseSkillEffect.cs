/*
 * Plays the visual effects tied to a skill and records which players got them, so a replay can
 * show them again. BaseSkillEffect holds the skill info and an index into its per-effect arrays;
 * Skill_Effect reads effect_point at that index to decide whether the effect plays at skill start,
 * on each target, or at skill end. Follow, looping and trail effects are kept in a list and handed
 * back to the EffectManager in EndSkill, which also clears the per-skill record of players already
 * shown an effect. CreateJsonArrayData writes that record and DecodeJsonArrayData replays it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using SimpleJSON;

public class BaseSkillEffect : SkillEfficacy
{
    protected skillinfo m_info;
    /// <summary>
    /// Index into the parallel per-effect arrays of m_info (effect_name, effect_point), so it must
    /// be within their range.
    /// </summary>
    protected int m_idx;

    public BaseSkillEffect(skillinfo _info, int idx) : base(false)
    {
        // Init is virtual and called from the constructor, so a subclass override runs here,
        // before the subclass constructor body; Skill_Effect creates its collections this way.
        this.Init(_info, idx);
    }

    public virtual void Init(skillinfo _info, int idx)
    {
        m_info = _info;
        m_idx = idx;
    }
}

public class Skill_Effect : BaseSkillEffect
{
    /// <summary>
    /// Effects that must be given back to the EffectManager when the skill ends: follow, looping
    /// and trail effects.
    /// </summary>
    List<EffectBehaviour> m_effectList;
    /// <summary>
    /// Hit count per player, keyed "UserIdx_ObjectID"; a key being present means that player
    /// already got its effect during this skill.
    /// </summary>
    Dictionary<string, ushort> m_CollisionDic;

    public Skill_Effect(skillinfo _info, int idx) : base(_info, idx)
    {
    }

    public override void Init(skillinfo _info, int idx)
    {
        base.Init(_info, idx);

        m_CollisionDic = new Dictionary<string, ushort>();
        Utility.NewList<EffectBehaviour>(ref m_effectList);
    }

    private void ShowEffect(BaseObject bo, bool _isRevival = false)
    {
        // The revival flag lets the effect play on inactive objects and on dead players; without
        // it both are skipped.
        if (_isRevival == false && bo.gameObject.activeInHierarchy == false)
            return;


        string add = null;
        Team_Color teamColor = Team_Color.blue;

        if(bo is Player)
        {
            var p = bo as Player;
            if(_isRevival == false && p.isDead == true)
            {
                return;
            }

            // Only the first hit on a player in this skill shows the effect; later hits are
            // counted but skipped.
            if(CheckOverlapCookie(p) == false)
            {
                return;
            }

            // The damage picks the effect-name suffix: at most DamageEventMin gives the small
            // suffix, above that up to DamageEventMax the normal one, anything higher the large
            // one.
            var damage = p.BeforeDamage;
            if(damage <= StaticData.DamageEventMin)
            {
                add = StaticData.DamageEffectSmall;
            }
            else if(damage <= StaticData.DamageEventMax)
            {
                add = StaticData.DamageEffectNormal;
            }
            else
            {
                add = StaticData.DamageEffectLarge;
            }

            teamColor = p.m_MyColor;
        }

        // Non-player objects reach here with no suffix and the blue colour.
        this.ShowEffect(bo.Position, teamColor, add, bo);
    }

    private bool CheckOverlapCookie(Player p)
    {
        // Returns true only when the key is new, i.e. the first time this player is seen; repeats
        // bump the count and return false. EndSkill clears the dictionary, so the rule holds per
        // skill use.
        bool isOverlap = false;

        var key = string.Format("{0}_{1}", p.UserIdx, p.ObjectID);
        if (this.m_CollisionDic.ContainsKey(key))
        {
            this.m_CollisionDic[key]++;
        }
        else
        {
            this.m_CollisionDic.Add(key, 1);
            isOverlap = true;
        }

        return isOverlap;
    }

    private void ShowEffect(Vector3 pos, Team_Color _color = Team_Color.blue, string key = null, BaseObject parent_object = null)
    {
        // With a suffix, effect_name is used as a format string whose {0} receives it; without one
        // the name is taken as is.
        string name = string.IsNullOrEmpty(key) ? m_info.effect_name[this.m_idx] : string.Format(m_info.effect_name[this.m_idx], key);

        var eff_temp = SingletonObject<EffectManager>.Instance.ShowEffect(name, pos, null, _color);
        if(eff_temp == null)
        {
            return;
        }

        EffectBehaviour eb = null;
        if(eff_temp is EffectBehaviour)
        {
            eb = eff_temp as EffectBehaviour;
        }

        if(eb != null)
        {
            // Effects that follow or loop must be cleaned up at skill end, so they are kept;
            // following ones are also parented to the target when one is given.
            if(eb.m_isFollow || eb.loop )
            {
                if(parent_object != null)
                {
                    eb.Parent = parent_object.transform;
                }
                this.m_effectList.Add(eb);
            }
        }

        if(eb != null && parent_object != null)
        {
            eb.rotation = parent_object.rotation;
        }

        // The Contains check stops a trail that was already added as follow or loop from being
        // listed twice.
        if(eb != null && eb.GetEffectType == EffectBehaviour.EffectType.Trail && !this.m_effectList.Contains(eb))
        {
            this.m_effectList.Add(eb);
        }
    }

    public override void ApplySkillEffect(BaseObject bo)
    {
        if (this.m_info.effect_point[m_idx] == SkillEffectPoint.Apply_Target)
        {
            if (bo.IsChangeBall)
                return;

            // For the skill whose info id is 30 the revival flag is passed, so hidden or dead
            // targets still get the effect.
            this.ShowEffect(bo, m_info.id == 30 ? true : false);
        }
    }

    public override void SkillEffectAnimation()
    {
        switch (this.m_info.effect_point[m_idx])
        {
            case SkillEffectPoint.Start_Center:
                // The centre effect at start is red on this side's turn and blue otherwise; the
                // end-of-skill centre effect is always blue.
                ShowEffect(BaseMode.m_Ground.GroundCenter(), BaseMode.m_MyTurn ? Team_Color.red : Team_Color.blue);
                break;
            case SkillEffectPoint.Start_Player:
                ShowEffect(this.m_Player);
                break;
        }
    }

    public override void EndSkill(List<BaseObject> targetObjs)
    {
        base.EndSkill(targetObjs);

        switch (this.m_info.effect_point[m_idx])
        {
            case SkillEffectPoint.End_Center:
                ShowEffect(BaseMode.m_Ground.GroundCenter(), Team_Color.blue);
                break;
            case SkillEffectPoint.End_Player:
                ShowEffect(this.m_Player);
                break;
        }

        // Only effects still listed as active by the EffectManager are pushed, so one already
        // returned is not pushed a second time.
        if(this.m_effectList.Count != 0)
        {
            for(int i = 0; i < this.m_effectList.Count; i++)
            {
                var eff = this.m_effectList[i];

                if (SingletonObject<EffectManager>.Instance.ActiveObjects.Contains(eff))
                    SingletonObject<EffectManager>.Instance.EffectPush(eff);
            }

            this.m_effectList.Clear();
        }

        this.m_CollisionDic.Clear();
    }

    public override void EndSkillTarget(BaseObject bo)
    {
        if (this.m_info.effect_point[m_idx] == SkillEffectPoint.End_Target)
        {
            this.ShowEffect(bo);
        }
    }

    public override void CreateJsonArrayData(JSONArray node)
    {
        // Writes two fields: the raw effect name, then every recorded player key joined with '#',
        // e.g. "5_2#7_1"; DecodeJsonArrayData reads them back in that order.
        node.Add(new JSONData(m_info.effect_name[m_idx]));

        StringBuilder sb = new StringBuilder();
        var enumer = this.m_CollisionDic.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (0 < sb.Length)
            {
                sb.Append("#");
            }
            sb.Append(enumer.Current.Key);
        }

        node.Add(new JSONData(sb.ToString()));
    }

    public override void DecodeJsonArrayData(params object[] args)
    {
        if (args.Length == 0)
            return;

        var node = JSONArray.Parse((string)args[0]);

        if (node == null)
        {
            return;
        }

        // The first field holds the effect name. When replaying, the format suffix is taken from
        // each target's damage band, as in the live effect.
        var skey = node[0].Value;
        var datas = Utility.GetSplit(node[1].Value, '#');


        if (datas == null)
        {
            return;
        }

        for (int i = 0; i < datas.Length; i++)
        {
            var key = Utility.GetSplit(datas[i], '_');

            // Each key splits on '_' into the user index (ulong) and the object ID (ushort),
            // matching the format built in CheckOverlapCookie.
            var idx = Convert.ToUInt64(key[0]);
            var id = Convert.ToUInt16(key[1]);

            var findp = BaseMode.FindCookie(id, idx);
            var damage = findp.BeforeDamage;
            string add = damage <= StaticData.DamageEventMin ? StaticData.DamageEffectSmall : (damage <= StaticData.DamageEventMax ? StaticData.DamageEffectNormal : StaticData.DamageEffectLarge);
            // Unlike the live path, replay shows the effect without the active or first-hit
            // checks.
            this.ShowEffect(findp.Position, findp.m_MyColor, add, findp);

            // Re-records the player so the dictionary matches the live run and can be written out
            // again.
            this.CheckOverlapCookie(findp);
        }
    }
}

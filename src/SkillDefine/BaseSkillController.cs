/*
 * Builds a player's skill efficacies from the data tables and runs them. Init groups efficacies by
 * start condition and then by turn, for both the main and sub efficacy id lists, and registers
 * each one by id. When an event happens, ActiveSkill picks the efficacies whose condition, turn
 * (plus those marked for any turn) and start check pass, sorts them, and for each fills
 * m_TargetObjs through a target selector, narrows it through a target condition, then applies it.
 * m_TargetObjs is shared scratch state cleared before each efficacy's search, and every applied
 * efficacy queues a replay record of its id and ball targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SkillDefine
{
    public abstract class BaseSkillController
    {
        protected Player m_Player;
        protected skillinfo m_SkillInfo { get; private set; }

        /// <summary>
        /// Efficacies grouped by start condition, then by turn; null when the id list was null or
        /// nothing could be built.
        /// </summary>
        protected Dictionary<SkillStartCondition, Dictionary<SkillStartTurn, List<SkillEfficacy>>> m_mainSkill;
        protected Dictionary<SkillStartCondition, Dictionary<SkillStartTurn, List<SkillEfficacy>>> m_SubSkill;

        /// <summary>
        /// Scratch target list filled by a selector from m_SetTargets and narrowed by one from
        /// m_CheckTargetConditions; the stamina and dead conditions replace it with a new list.
        /// </summary>
        protected List<BaseObject> m_TargetObjs;
        protected List<SkillEfficacy> m_ActiveEfficacies;
        protected List<SkillEfficacy> m_ActiveBallEfficacies;
        /// <summary>
        /// Every efficacy of this controller by id, including the effect and sound entries at 10000
        /// plus their index; ids must be unique because Dictionary.Add throws on a duplicate key.
        /// </summary>
        protected Dictionary<ushort, SkillEfficacy> m_SkillEfficacyDicByID;

        protected Dictionary<SkillTarget, Action> m_SetTargets;
        protected Dictionary<SkillTargetCondition, Action<float, BaseObject>> m_CheckTargetConditions;

        /// <summary>
        /// Replay records queued by AddActiveSkillID, one per applied efficacy.
        /// </summary>
        protected SimpleQue<Replay_Skill_info> m_SendSkillInfo;

        public virtual void Init(Player p, skillinfo skill_info)
        {
            this.m_Player = p;

            // Order matters: m_Player and m_SkillInfo must be set and m_SkillEfficacyDicByID
            // created before SetSkillEffect, because building efficacies reads the skill info,
            // passes the player to each efficacy's Init and registers ids in the dictionary.
            this.m_SkillInfo = skill_info;

            Utility.NewList(ref m_TargetObjs);

            if(this.m_SendSkillInfo == null)
            {
                this.m_SendSkillInfo = new SimpleQue<Replay_Skill_info>();
            }
            // The queue is reused across Init calls and emptied so records from an earlier setup
            // are not sent again.
            this.m_SendSkillInfo.Clear();

            Utility.NewDictionary(ref m_SkillEfficacyDicByID);

            Utility.NewList(ref m_ActiveEfficacies);
            Utility.NewList(ref this.m_ActiveBallEfficacies);

            this.m_mainSkill = this.SetSkillEffect(this.m_SkillInfo.efficacy_main);
            this.m_SubSkill = this.SetSkillEffect(this.m_SkillInfo.efficacy_sub);

            this.SetTargetAction();
        }

        /// <summary>
        /// Prepares only the scratch lists, id dictionary and replay queue; it builds no efficacies
        /// and no target delegates, so those must come from elsewhere, e.g.
        /// AddBallRotationEfficacy.
        /// </summary>
        public void BallSkillInit()
        {
            Utility.NewList(ref m_TargetObjs);
            if (m_SkillEfficacyDicByID == null)
            {
                m_SkillEfficacyDicByID = new Dictionary<ushort, SkillEfficacy>();
            }
            if (m_SendSkillInfo == null)
            {
                m_SendSkillInfo = new SimpleQue<Replay_Skill_info>();
            }

            Utility.NewList(ref m_ActiveEfficacies);
            Utility.NewList(ref this.m_ActiveBallEfficacies);
        }

        void SetTargetAction()
        {
            // The delegate tables are built once per controller and kept across later Init calls.
            if (this.m_SetTargets != null && this.m_CheckTargetConditions != null)
                return;

            this.m_SetTargets = new Dictionary<SkillTarget, Action>();
            this.m_CheckTargetConditions = new Dictionary<SkillTargetCondition, Action<float, BaseObject>>();

            m_SetTargets.Add(SkillTarget.myself, SetTargetMyPlayer);
            m_SetTargets.Add(SkillTarget.my_team, SetTargetMyTeam);
            m_SetTargets.Add(SkillTarget.op_team, SetTargetOpTeam);
            m_SetTargets.Add(SkillTarget.all_players, SetTargetAllCookie);
            m_SetTargets.Add(SkillTarget.ball, SetTargetBall);
            m_SetTargets.Add(SkillTarget.wall, SetTargetWall);
            m_SetTargets.Add(SkillTarget.goal, SetTargetGoal);
            m_SetTargets.Add(SkillTarget.my_team_except_myself, SetTargetMyTeamExceptMe);

            m_CheckTargetConditions.Add(SkillTargetCondition.inner, CheckTargetCondtionInner);
            m_CheckTargetConditions.Add(SkillTargetCondition.best_stamina, CheckTargetCondtionBestStamina);
            m_CheckTargetConditions.Add(SkillTargetCondition.worst_stamina, CheckTargetCondtionWorstStamina);
            m_CheckTargetConditions.Add(SkillTargetCondition.best_hit_point, CheckTargetCondtionBestHit);
            m_CheckTargetConditions.Add(SkillTargetCondition.hit, CheckTargetCondtionHit);
            m_CheckTargetConditions.Add(SkillTargetCondition.dead, CheckTargetCondtionDead);
            m_CheckTargetConditions.Add(SkillTargetCondition.last_hit, CheckTargetCondtionLastHit);
            m_CheckTargetConditions.Add(SkillTargetCondition.none, CheckTargetCondtionNone);
        }

        void SetTargetMyPlayer()
        {
            m_TargetObjs.Add(m_Player);
        }

        void SetTargetBall()
        {
            m_TargetObjs.AddRange(BaseMode.m_BallList.ConvertAll<BaseObject>((CookieBallBase cbb) => {
                return cbb;
            }));
        }

        void SetTargetAllCookie()
        {
            var enumer = BaseMode.m_PlayerCookieDic.GetEnumerator();
            while (enumer.MoveNext())
            {
                var b_enumer = enumer.Current.Value.GetEnumerator();
                while (b_enumer.MoveNext())
                {
                    m_TargetObjs.Add(b_enumer.Current.Value);
                }
            }
        }

        void SetTargetMyTeam()
        {
            SetTargetTeam(m_Player.UserIdx);
        }

        void SetTargetOpTeam()
        {
            // If this player belongs to the local account the opponent is the other user,
            // otherwise it is the local account.
            var op_idx = m_Player.UserIdx == AccountManager.user_idx ? BaseMode.m_OtherUserInfo.user_idx : AccountManager.user_idx;

            SetTargetTeam(op_idx);
        }

        void SetTargetTeam(ulong idx)
        {
            // Indexing the dictionary throws if the user index has no cookies registered.
            var enumer = BaseMode.m_PlayerCookieDic[idx].GetEnumerator();
            while (enumer.MoveNext())
            {
                m_TargetObjs.Add(enumer.Current.Value);
            }
        }

        void SetTargetWall()
        {
            var list = BaseMode.m_Ground.Walls;
            for (int i = 0; i < list.Count; i++)
            {
                m_TargetObjs.Add(list[i]);
            }
        }

        void SetTargetGoal()
        {
            var list = BaseMode.m_Ground.GoalPosts;

            // Goal post 0 is taken for a blue player and post 1 for any other colour.
            m_TargetObjs.Add(list[this.m_Player.m_MyColor == Team_Color.blue ? 0 : 1]);
        }

        void SetTargetMyTeamExceptMe()
        {
            var enumer = BaseMode.m_PlayerCookieDic[m_Player.UserIdx].GetEnumerator();
            while (enumer.MoveNext())
            {
                // ReferenceEquals compares identity, so only this exact player object is left out.
                if (ReferenceEquals(enumer.Current.Value, m_Player))
                    continue;

                m_TargetObjs.Add(enumer.Current.Value);
            }
        }

        void CheckTargetCondtionInner(float value, BaseObject bo)
        {
            // Keeps targets within value of this player on the x/y plane; with value 3 and the
            // player at (0,0), a target at (4,0) is dropped and one at (2,2) is kept.
            m_TargetObjs.RemoveAll((BaseObject obj) =>
            {
                return Vector2.Distance(new Vector2(obj.transform.position.x, obj.transform.position.y), new Vector2(m_Player.transform.position.x, m_Player.transform.position.y)) > value;
            });
        }

        /// <summary>
        /// These stamina conditions cast every target to Player, so they assume the selector
        /// produced only players.
        /// </summary>
        void CheckTargetCondtionBestStamina(float value, BaseObject bo)
        {
            var en = m_TargetObjs.Where((BaseObject p) => { return (p as Player).isDead == false; }).OrderByDescending((BaseObject p) => { return (p as Player).Stamina; });
            CheckTargetStamina(en, (int)value);
        }

        void CheckTargetCondtionWorstStamina(float value, BaseObject bo)
        {
            // Players already at full stamina are excluded, then the lowest stamina comes first.
            var en = m_TargetObjs.Where((BaseObject p) => { return (p as Player).isDead == false; }).Where((BaseObject p) => { return (p as Player).Max_Stamina != (p as Player).Stamina; }).OrderBy((BaseObject p) => { return (p as Player).Stamina; });
            CheckTargetStamina(en, (int)value);
        }

        void CheckTargetCondtionBestHit(float value, BaseObject bo)
        {
            // Ranks damaged live players by missing stamina: Max 100 with Stamina 40 (missing 60)
            // comes before Max 100 with Stamina 70 (missing 30).
            var en = m_TargetObjs.Where((BaseObject p) => { return (p as Player).isDead == false; }).Where((BaseObject p) => { return (p as Player).Max_Stamina != (p as Player).Stamina; }).OrderByDescending((BaseObject p) => { return (p as Player).Max_Stamina - (p as Player).Stamina; });
            CheckTargetStamina(en, (int)value);
        }

        void CheckTargetStamina(IOrderedEnumerable<BaseObject> en, int count)
        {
            // Materialises the ordered query into a new list, then keeps the first count entries;
            // count is the condition value cut to int, so 2.9 keeps two, and Mathf.Min stops it
            // going past the list length.
            m_TargetObjs = new List<BaseObject>(en);

            if (m_TargetObjs.Count == 0)
                return;

            m_TargetObjs = m_TargetObjs.GetRange(0, Mathf.Min(count, m_TargetObjs.Count));
        }

        void CheckTargetCondtionHit(float value, BaseObject bo)
        {
            // Keeps only the object that triggered the skill, and only if the selector had chosen
            // it; otherwise the target list ends up empty.
            var is_include = false;
            if (bo != null && m_TargetObjs.Contains(bo))
            {
                Debug.Log("부딪힌 쿠키 : " + bo.name);
                is_include = true;
            }

            m_TargetObjs.Clear();
            if (is_include)
                m_TargetObjs.Add(bo);
        }

        void CheckTargetCondtionNone(float value, BaseObject bo)
        {
        }

        void CheckTargetCondtionDead(float value, BaseObject bo)
        {
            // Dead players are kept in selector order with no sorting, capped at the condition
            // value cut to int.
            var en = m_TargetObjs.Where((BaseObject p) => { return (p as Player).isDead == true; });
            m_TargetObjs = new List<BaseObject>(en);

            if (m_TargetObjs.Count == 0)
                return;

            m_TargetObjs = m_TargetObjs.GetRange(0, Mathf.Min((int)value, m_TargetObjs.Count));
        }

        void CheckTargetCondtionLastHit(float value, BaseObject bo)
        {
            // The selected targets are discarded and replaced by the last player who hit bo, or
            // nothing when bo or that hitter is not a Player.
            m_TargetObjs.Clear();

            var my_player = bo as Player;
            if (my_player == null)
                return;

            var last_hit_player = my_player.m_LastHitPlayer as Player;
            if (last_hit_player == null)
                return;

            m_TargetObjs.Add(last_hit_player);
        }

        protected Dictionary<SkillStartCondition, Dictionary<SkillStartTurn, List<SkillEfficacy>>> SetSkillEffect(List<int> efficacy_id_list)
        {
            if(efficacy_id_list == null)
            {
                return null;
            }
            // Each id is looked up in four tables (efficacy, start, target, class); if any lookup
            // fails the id is skipped, and an id of 0 with no efficacy data is skipped without an
            // error log.
            Dictionary<SkillStartCondition, Dictionary<SkillStartTurn, List<SkillEfficacy>>> skill_dic = new Dictionary<SkillStartCondition, Dictionary<SkillStartTurn, List<SkillEfficacy>>>();


            DataManager data_Manager = Singleton<DataManager>.Instance;
            
            for(int i = 0; i < efficacy_id_list.Count; i++)
            {
                skillefficacyinfo efficacyinfo = data_Manager.GetSkillEfficacyData(efficacy_id_list[i]);
                if(efficacyinfo == null)
                {
                    if(efficacy_id_list[i] != 0)
                        Debug.LogErrorFormat("쿠키 초기화 과정 중 스킬의 효과 정보를 찾을 수 없음, 아이디 {0}", efficacy_id_list[i]);
                    continue;
                }

                skillstartinfo start_info = data_Manager.GetSkillStartData(efficacyinfo.start_condition_id);
                if(start_info == null)
                {
                    Debug.LogErrorFormat("쿠키 초기화 과정 중 스킬의 시작 정보를 찾을 수 없음, 아이디 {0}", efficacyinfo.start_condition_id);
                    continue;
                }

                skilltargetinfo target_info = data_Manager.GetSkillTargetData(efficacyinfo.efficacy_target_id);
                if(target_info == null)
                {
                    Debug.LogErrorFormat("쿠키 초기화 과정 중 스킬의 타겟 정보를 찾을 수 없음, 아이디 {0}", efficacyinfo.efficacy_target_id);
                    continue;
                }

                skillefficacyFuncinfo func_info = data_Manager.GetSkillEfficacyFuncData(efficacyinfo.efficacy_id);
                if(func_info == null)
                {
                    Debug.LogErrorFormat("쿠키 초기화 과정 중 스킬의 클래스 정보를 찾을 수 없음, 아이디 {0}", efficacyinfo.efficacy_id);
                    continue;
                }
                

                // The code treats a true result from CheckDictionary as the key being absent, so
                // the inner dictionary or list is created only on first use.
                if(Utility.CheckDictionary(start_info.start_condition, skill_dic))
                {
                    skill_dic.Add(start_info.start_condition, new Dictionary<SkillStartTurn, List<SkillEfficacy>>());
                }
                

                Dictionary<SkillStartTurn, List<SkillEfficacy>> start_dic = skill_dic[start_info.start_condition];

                if(Utility.CheckDictionary(start_info.turn, start_dic))
                {
                    start_dic.Add(start_info.turn, new List<SkillEfficacy>());
                }

                List<SkillEfficacy> list = start_dic[start_info.turn];


                // The efficacy id from the table is converted to ushort, so it must fit in 0 to
                // 65535.
                this.CreateSkillEfficacy(list, func_info.func_name, System.Convert.ToUInt16(efficacyinfo.id), efficacyinfo.efficacy_variables, start_info, target_info);
            }

            return skill_dic.Count == 0 ? null : skill_dic;
        }

        protected void CreateSkillEfficacy(List<SkillEfficacy> list, string func_name, ushort id, float efficacyVariable, skillstartinfo start_info, skilltargetinfo target_info)
        {
            // The efficacy class is created from the table's class name; if none is created, no
            // entry is added and the effect and sound entries for this id are skipped too.
            var skillEfficacy = Utility.CreateClass<SkillEfficacy>(func_name);
            if (skillEfficacy == null)
                return;

            this.AddSkillEfficacy(list, skillEfficacy, id, efficacyVariable, start_info, target_info);

            // Every entry of effect_skill_id equal to this id adds a presentation efficacy (1
            // effect, 2 sent effect, 3 sound) that shares the start and target info of the main
            // one.
            for(int i = 0; i < this.m_SkillInfo.effect_skill_id.Count; i++)
            {
                if(this.m_SkillInfo.effect_skill_id[i] == id)
                {
                    switch(this.m_SkillInfo.effect_skill_type[i])
                    {
                        case 1:
                            skillEfficacy = new Skill_Effect(this.m_SkillInfo, i);
                            break;
                        case 2:
                            skillEfficacy = new Skill_SendEffect(this.m_SkillInfo, i);
                            break;
                        case 3:
                            skillEfficacy = new Skill_Sound(this.m_SkillInfo, i);
                            break;
                    }

                    // Sub ids are 10000 plus the entry index, so entry 2 gets 10002, keeping them
                    // apart from table ids below 10000.
                    ushort sub_id = (ushort)(i + 10000);
                    AddSkillEfficacy(list, skillEfficacy, sub_id, efficacyVariable, start_info, target_info);
                }
            }
        }

        public void AddSkillEfficacy(List<SkillEfficacy> list, SkillEfficacy skillEfficacy, ushort id, float efficacyVariable, skillstartinfo start_info, skilltargetinfo target_info)
        {
            // Init gets the owner player and this controller, which is why m_Player must be set
            // first.
            skillEfficacy.Init(m_Player, id, efficacyVariable, start_info, target_info, this);

            if(list != null)
                list.Add(skillEfficacy);

            m_SkillEfficacyDicByID.Add(id, skillEfficacy);
        }


        public void AddBallRotationEfficacy(SkillEfficacy skill)
        {
            // Registers the efficacy only when its id is not yet present, so calling it again with
            // the same id leaves the first one in place.
            if(Utility.CheckDictionary(skill.ID, this.m_SkillEfficacyDicByID))
            {
                m_SkillEfficacyDicByID.Add(skill.ID, skill);
            }
        }

        protected List<SkillEfficacy> ActiveSkill(Dictionary<SkillStartCondition, Dictionary<SkillStartTurn, List<SkillEfficacy>>> dic, BaseObject bo, SkillStartCondition curCondition, SkillStartTurn turn, Action action = null)
        {
            // Returns null when there is no dictionary or nothing passes; otherwise the efficacies
            // that ran, and the optional action runs only in that case.
            if (dic == null)
                return null;

            var active_list = isEnableStartCondition(dic, bo, curCondition, turn);
            if (active_list == null || active_list.Count == 0)
                return null;

            ApplyActiveSkillEfficacies(active_list, bo);

            if (action != null)
                action();

            return active_list; 
        }

        protected void SearchTarget(skilltargetinfo info, BaseObject bo = null)
        {
            if (info == null)
                return;

            // Each step runs only when its key is registered; an unknown target or condition
            // leaves the list as it was.
            if (!Utility.CheckDictionary(info.target, this.m_SetTargets))
            {
                m_SetTargets[info.target]();
            }

            if (!Utility.CheckDictionary(info.target_condition, m_CheckTargetConditions))
            {
                m_CheckTargetConditions[info.target_condition](info.target_value, bo);
            }
        }

        public bool IsSearchTarget()
        {
            // Returns false when the main efficacies have no start_turn entry; otherwise checks
            // each efficacy for my_turn that is active now and stops at the first that finds any
            // target.
            if (Utility.CheckDictionary(SkillStartCondition.start_turn, m_mainSkill))
                return false;

            m_TargetObjs.Clear();

            bool is_get_skill_target = false;
            var turn_dic = m_mainSkill[SkillStartCondition.start_turn].GetEnumerator();
            while (turn_dic.MoveNext() && is_get_skill_target == false)
            {
                var current = turn_dic.Current;
                if(current.Key.CompareTo(SkillStartTurn.my_turn) != 0)
                {
                    continue;
                }


                for (int i = 0; i < current.Value.Count; i++)
                {
                    var skill = current.Value[i];

                    if (skill.IsActiveNow() == false)
                    {
                        continue;
                    }

                    // No trigger object is passed, so conditions that need one (hit, last_hit)
                    // find nothing here.
                    SearchTarget(skill.m_SkillTargetInfo, null);

                    if (0 < m_TargetObjs.Count)
                    {
                        is_get_skill_target = true;
                        break;
                    }
                }
            }

            return is_get_skill_target;
        }

        protected void ApplyActiveSkillEfficacies(List<SkillEfficacy> list, BaseObject bo)
        {
            if (list == null)
                return;

            //효과 실행 우선순위. id값 순으로...
            list.Sort((SkillEfficacy a, SkillEfficacy b) => { return b.ID.CompareTo(a.ID); });

            for (int j = 0; j < list.Count; j++)
            {
                var skill = list[j];

                ApplyEfficacy(skill, bo, true);

                // An efficacy is listed as active only once even if it runs on several events.
                if (!this.m_ActiveEfficacies.Contains(skill))
                    this.m_ActiveEfficacies.Add(skill);
            }
        }

        protected void ApplyEfficacy(SkillEfficacy skill, BaseObject bo, bool isSend = false)
        {
            // Targets are cleared first so each efficacy sees only its own selection.
            m_TargetObjs.Clear();

            SearchTarget(skill.m_SkillTargetInfo, bo);

            skill.Apply(m_TargetObjs);

            if (isSend)
                this.AddActiveSkillID(skill.ID, m_TargetObjs);
        }

        protected void AddActiveSkillID(ushort _id, List<BaseObject> list)
        {
            SimpleQue<Target_info> temp = new SimpleQue<Target_info>();
            var replayController = Singleton<ReplayController>.Instance;
            // Only CookieBallBase targets are recorded, as user index and object ID; the replay
            // entry is queued even when none are.
            for (int i = 0; i < list.Count; i++)
            {
                BaseObject bo_temp = list[i];

                if (bo_temp is CookieBallBase)
                {
                    var cbb = bo_temp as CookieBallBase;
                    temp.Add(replayController.NEW_Targetinfo(cbb.UserIdx, cbb.ObjectID));
                }
            }

            this.m_SendSkillInfo.Add(replayController.NEW_ReplaySkillinfo(_id, temp));
        }

        protected List<SkillEfficacy> isEnableStartCondition(Dictionary<SkillStartCondition, Dictionary<SkillStartTurn, List<SkillEfficacy>>> dic, BaseObject bo, SkillStartCondition curCondition, SkillStartTurn turn)
        {

            if (Utility.CheckDictionary(curCondition, dic))
                return null;

            // Combines efficacies for the given turn with those for any turn; if only one group
            // exists it is returned alone, and when both exist the any-turn ones go after the
            // others in the turn list that is returned.
            Dictionary<SkillStartTurn, List<SkillEfficacy>> turn_dic = dic[curCondition];
            List<SkillEfficacy> conditionList = isEnableTurnStartCondition(bo, turn, turn_dic);
            List<SkillEfficacy> allList = this.isEnableTurnStartCondition(bo, SkillStartTurn.all, turn_dic);

            if (conditionList == null)
                return allList;

            if (allList == null)
                return conditionList;

            conditionList.AddRange(allList);

            return conditionList;
        }

        private List<SkillEfficacy> isEnableTurnStartCondition(BaseObject bo, SkillStartTurn turn, Dictionary<SkillStartTurn, List<SkillEfficacy>> turn_dic)
        {
            // Returns null when the turn has no entry, but an empty list when it exists and no
            // efficacy passes the GameManager check; callers treat both as nothing to run.
            if (Utility.CheckDictionary(turn, turn_dic))
                return null;

            List<SkillEfficacy> list = turn_dic[turn];

            List<SkillEfficacy> ret = new List<SkillEfficacy>();

            for (int i = 0; i < list.Count; i++)
            {
                SkillEfficacy skillEfficacy = list[i];

                skillstartinfo skillinfo = skillEfficacy.m_SkillStartInfo;
                if (SingletonObject<GameManager>.Instance.isCheckSkillTarget(skillinfo, bo, this.m_Player))
                {
                    ret.Add(skillEfficacy);
                }
            }

            return ret;
        }
    }
}

/*
 * Moves a living target player onto a ball layer chosen by team color, then resets its layer with
 * SetLayer(null) once the sub-duration counter runs out.
 */
using UnityEngine;

public class SkillChangeTraperLayer : SkillEfficacy
{
	Player m_target = null;
	public SkillChangeTraperLayer() : base(false)
	{
		
	}
	
	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player))
			return;
		
		m_target = bo as Player;		
		if(m_target.isDead) 
			return;
		
		if(m_target.m_MyColor == Team_Color.red)
		{
			m_target.SetLayer(LayerNumber.BallPlayer1Layer);
			return;
		}
		m_target.SetLayer(LayerNumber.BallPlayer2Layer);	
		
	}
	
	public override void EndSubSkillDuration()
	{
		// Each call spends one tick, so with m_SubDuration at 2 the third call resets the layer.
		if(0 < m_SubDuration)
		{
			--m_SubDuration;
			return;	
		}
		if(m_target == null)
			return;
		
		m_target.SetLayer(null);	
	}
	
}

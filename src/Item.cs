/*
 * Pickups hold a typed value set through SetItem and apply it to a player in ItemEffect.
 */
using UnityEngine;
using SimpleJSON;

public abstract class ItemBase<T> : BaseObject {
    protected T m_Value;

    public abstract bool ItemEffect(Player p);

    void Awake() {
        var gameManager = SingletonObject<GameManager>.Instance;

        m_MyTarget = SkillTarget.item;
    }

    public void SetItem(T _value) {
        m_Value = _value;
    }
}

public class Potion : ItemBase<int> {
    public override bool ItemEffect(Player p) {
        // A dead player gets nothing and false is returned. Otherwise the value is added as
        // stamina.
        if (p.isDead) return false;
        p.AddStamina(m_Value);
        return true;
    }
}

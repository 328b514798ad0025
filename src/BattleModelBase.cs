/*
 * Base battle unit for a Spine-animated model. Init sets the draw order and starts the looping
 * idle animation, and RunAnimation records which animation is playing. The Spine Complete event
 * then sends any finished non-idle animation back to Idle through AnimationEnd. UpdateBattle
 * counts down the buff and debuff lists. AvailableAction reads the debuff list together with
 * _state to decide whether the model may act. Most combat queries are virtual and throw here, so
 * concrete models such as CharacterModel supply them.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Auto-attack timing shared with subclasses: attackTime is the period, and attackTimer is the
/// countdown that CharacterModel refills from attackTime whenever it reaches zero.
/// </summary>
public class BattleModelData
{
    public float attackTime;
    public float attackTimer;
}

public class BattleModelBase : MonoBehaviour, IBattleModel
{
    protected BattleModelData _data = new BattleModelData();
    public BattleModelData Data
    {
        get { return _data; }
    }

    protected EBattleModelType _modelType;    
    protected BattleModelState _state = BattleModelState.None;
    protected SkeletonAnimation _anim;
    protected int _modelIndex;
    protected uint id;
    protected string _currentAnimation;
    private List<BufData> _bufList = new List<BufData>();
    private List<DebufData> _debufList = new List<DebufData>();
    protected string idleAni = "idle";
    protected string attackAni = "attack";
    protected string skillAni = "skill";
    private int _dbNum;

    public int DBNum
    {
        get { return _dbNum; }
    }

    public int ModelIndex { get { return _modelIndex; } }

    public uint ID
    {
        get { return id; }
        set { id = value; }
    }

    public EBattleModelType ModelType
    {
        get { return _modelType; }
    }

    protected bool _skillStart;

    protected virtual void SetModel(int dbNum)
    {
        _dbNum = dbNum;
    }

    public  void Start()
    {   
    }   

    public virtual void Init()
    {        
        // Models with a lower index draw in front. Index 0 gets sortingOrder 1000 and index 3 gets
        // 997, so _modelIndex must be set before Init runs.
        GetComponent<MeshRenderer>().sortingOrder = -ModelIndex + 1000;
        _anim = GetComponent<SkeletonAnimation>();
        _state = BattleModelState.Idle;
        RunAnimation(idleAni, true);        
        _anim.state.Complete += AnimationEndCallback;
    }

    IEnumerator initcoroutine()
    {
        yield return new WaitForSeconds(1.0f);
    }

    public virtual void bloodSucking(int damage)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// _currentAnimation must be set here because the completion callback uses it to ignore idle
    /// loops. Setting track 0 replaces whatever was playing on it.
    /// </summary>
    public virtual void RunAnimation(string animationName, bool loop)
    {
        _currentAnimation = animationName;
        TrackEntry trackEntry = _anim.state.SetAnimation(0, animationName, loop);
    }

    public void ResetCharacter()
    {
        gameObject.GetComponent<SkeletonAnimation>().state.ClearTracks();
        gameObject.GetComponent<SkeletonRenderer>().skeleton.SetToSetupPose();
    }

    protected virtual void AnimationEnd()
    {
        Idle();
        _skillStart = false;
    }

    /// <summary>
    /// Complete fires on every finished loop. This acts only when the current animation is not idle
    /// and the completed entry's name matches what the skeleton is still playing. So idle loops, or
    /// an animation that was already replaced, do not end the action again.
    /// </summary>
    public void AnimationEndCallback(TrackEntry entry)
    {
        if (_currentAnimation != idleAni && _anim.AnimationName.Equals(entry.animation.name))
        {
            AnimationEnd();
        }
    }

    public void AddDebuf(List<DebufData> debuf)
    {
        _debufList.AddRange(debuf);
    }

    public void AddBuf(List<BufData> buf)
    {
        _bufList.AddRange(buf);
    }

    public virtual void UpdateBattle(float dt)
    {
        UpdateBuf(dt);
        UpdateDebuf(dt);
    }

    /// <summary>
    /// Walks the list from the end, so removing an expired entry does not shift entries still to be
    /// visited. An entry waits until tagTimer falls to zero, then ticks each time invokeTimer falls
    /// to zero, spending one invokeCount per tick. It is removed once invokeCount reaches zero.
    /// </summary>
    public void UpdateBuf(float dt)
    {
        for (int i = _bufList.Count - 1; i >= 0; --i)
        {
            BufData buf = _bufList[i];
            buf.tagTimer -= dt;
            if (buf.tagTimer <= 0)
            {
                buf.invokeTimer -= dt;
                if (buf.invokeTimer <= 0)
                {
                    buf.invokeCount--;
                    // The timer restarts at invokeTime instead of carrying over the overshoot.
                    // With invokeTime 1 and invokeTimer 0.05, a dt of 0.1 sets it back to 1, not
                    // 0.95.
                    buf.invokeTimer = buf.invokeTime;
                    switch (buf.type)
                    {
                        case BufType.HealPerSeconds:
                            Debug.Log("HP++" + DBNum);
                            break;
                    }
                    if (buf.invokeCount <= 0)
                    {
                        _bufList.Remove(buf);
                    }
                }                
            }
        }
    }

    /// <summary>
    /// Same countdown and removal rules as UpdateBuf, applied to the debuff list.
    /// </summary>
    public void UpdateDebuf(float dt)
    {
        for (int i = _debufList.Count - 1; i >= 0; --i)
        {
            DebufData buf = _debufList[i];
            buf.tagTimer -= dt;

            if (buf.tagTimer <= 0)
            {
                buf.invokeTimer -= dt;
                if (buf.invokeTimer <= 0)
                {
                    buf.invokeCount--;
                    buf.invokeTimer = buf.invokeTime;
                    switch (buf.type)
                    {
                        case DebufType.Airborne:
                            break;
                        case DebufType.Stun:
                            break;
                        case DebufType.DamageMaxHPRate:
                            break;
                        case DebufType.Damage:
                            break;
                    }
                    if (buf.invokeCount <= 0)
                    {
                        _debufList.Remove(buf);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Leaves Idle, so AvailableAction reports false until the one-shot attack animation completes
    /// and AnimationEnd calls Idle.
    /// </summary>
    public virtual void Attack()
    {
        _state = BattleModelState.WaitAction;
        RunAnimation(attackAni, false);
    }

    public bool AvailableSkill()
    {
        return true;
    }

    public virtual void Skill(int skillDBNum)
    {
    }

    public virtual void Hitted(int damage, bool success, int modelIndex, EBattleModelType modelType)
    {
    }

    public virtual void ReceiveDamage(double damage)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Checks every rule instead of returning early, so the result is false if any one fails. A
    /// Stun or Airborne entry blocks action as soon as it is in the list, whatever its timers. Any
    /// state other than Idle also blocks.
    /// </summary>
    public bool AvailableAction()
    {
        bool availableAction = true;

        for (int i = 0; i < _debufList.Count; i++)
        {
            if (_debufList[i].type == DebufType.Stun || _debufList[i].type == DebufType.Airborne)
            {
                availableAction = false;
            }
        }

        if (_state != BattleModelState.Idle)
        {
            availableAction = false;
        }

        if(!AvailableSkill())
        {
            availableAction = false;
        }

        return availableAction;
    }

    /// <summary>
    /// The base versions of IsDead, GetAttackTag, GetSkillTag, Dead, GetDamage and GetHiSuccess
    /// throw NotImplementedException. Any model type that reaches them needs an override, as
    /// CharacterModel provides.
    /// </summary>
    public virtual bool IsDead()
    {
        throw new System.NotImplementedException();
    }

    public void ClearBuf()
    {
        _bufList.Clear();
    }

    public void ClearDebuf()
    {
        _debufList.Clear();
    }

    public virtual void Idle()
    {
        RunAnimation(idleAni, true);        
        _state = BattleModelState.Idle;
    }

    public void IdleSkill()
    {
        _skillStart = false;
    }

    public virtual float GetAttackTag()
    {
        throw new System.NotImplementedException();
    }

    public virtual float GetSkillTag(int skillDBNum)
    {
        throw new System.NotImplementedException();
    }

    public virtual void Dead()
    {
        throw new System.NotImplementedException();
    }

    public virtual double GetDamage(BattleModelBase targetModel)
    {
        throw new System.NotImplementedException();
    }

    public virtual bool GetHiSuccess(BattleModelBase targetModel)
    {
        throw new System.NotImplementedException();
    }
}

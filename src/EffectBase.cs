using Spine;
using Spine.Unity;
using UnityEngine;

public class EffectBase : MonoBehaviour
{
	public EEffectType type = EEffectType.None;
	SkeletonAnimation _anim = null;
	
	/// <summary>
	/// The Complete handler is taken off before it is added, so a reused effect holds it once and
	/// returns to the pool once per play.
	/// </summary>
	public void StartEffect()
	{
		gameObject.SetActive(true);

		_anim = GetComponent<SkeletonAnimation>();
		_anim.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(AnimationEndCallback);
		_anim.state.Complete += new Spine.AnimationState.TrackEntryDelegate(AnimationEndCallback);
		// Plays the animation named "animation" on track 0 without looping, so Complete fires once
		// per play.
		TrackEntry track = _anim.state.SetAnimation(0, "animation", false);
	}

	public void AnimationEndCallback(Spine.TrackEntry entry)
	{
		MonoSingleton<ObjectPoolManager>.Instance.ReturnEffect(this);
	}
}

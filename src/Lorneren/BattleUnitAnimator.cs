using UnityEngine;
using Spine;

namespace Lorneren
{
	/// <summary>
	/// Drives a unit's Spine skeleton on track 0, keeping the last requested animation, loop flag
	/// and speed so it can be replayed or resumed.
	/// </summary>
	public class BattleUnitAnimator : MonoBehaviour
	{
		BattleUnit mBattleUnit;

		public BattleUnitAnimationType currentAnimationType { get; private set; }
		public bool isLoop { get; private set; }
		float m_animationSpeed;
		public float animationSpeed
		{
			get
			{
				if (mBattleUnit == null || mBattleUnit.battleUnitData == null)
				{
					return m_animationSpeed;
				}

				// The unit's speed scale is clamped to 0.5..1.5, so a SpeedScale of 1.8 plays at
				// 1.5 times the stored speed.
				return m_animationSpeed * Mathf.Clamp(mBattleUnit.battleUnitData.SpeedScale, 0.5f, 1.5f);
			}
			private set
			{
				m_animationSpeed = value;
			}
		}

		public bool isPause { get; private set; }
		public void SetPause(bool pause)
		{
			if (pause)
				Pause();
			else
				Resume();
		}

		public void SetAnimationSpeed(float speed)
		{
			animationSpeed = speed;

			ApplyAnimationSpeed();
		}

		public void ApplyAnimationSpeed()
		{
			// While paused the time scale must stay 0; Resume applies the stored speed later.
			if (isPause)
			{
				return;
			}

			// Assumes Init was called with a unit that has a skeleton; unlike Pause and Resume
			// there is no null check here.
			mBattleUnit.modelSkeleton.timeScale = animationSpeed;
		}
		public void Pause()
		{
			isPause = true;
			if (mBattleUnit != null && mBattleUnit.modelSkeleton != null)
				mBattleUnit.modelSkeleton.timeScale = 0;
		}

		public void Resume()
		{
			isPause = false;
			if (mBattleUnit != null && mBattleUnit.modelSkeleton != null)
				mBattleUnit.modelSkeleton.timeScale = animationSpeed;
		}

		public void Init(BattleUnit unit)
		{
			mBattleUnit = unit;
		}

		public void ReplayLastAnimation()
		{
			// Restarts the remembered animation from its beginning with the same loop flag and
			// base speed.
			PlayAnimation(currentAnimationType, isLoop, m_animationSpeed);
		}

		/// <param name="isLoop">해당 액션에 루프 옵션 기본 값은 false, 만일 해당 액션에 루프 옵션이 무시 되어야 한다면 true</param>
		public TrackEntry PlayAnimation(BattleUnitAnimationType type, bool isLoop = false, float speed = 1f)
		{
			// 유닛 정보가 없는 에러
			if (mBattleUnit == null)
			{
				return null;
			}

			// 유닛 스파인 오브젝트가 없는 에러
			if (mBattleUnit.modelSkeleton == null)
			{
				return null;
			}

			/// 유닛 스파인 에니메이션에 해당 타입이 없어 플레이 하지 못하는 상황
			if (FindAnimation(type) == null)
			{
				return null;
			}

			// Must run before SetAnimation so single-image models show the right image for this
			// type.
			mBattleUnit.ApplyModelActive(type); // 이미지가 하나인 모델 대응

			TrackEntry entry = null;
			animationSpeed = speed;
			currentAnimationType = type;
			this.isLoop = isLoop;
			// A new animation during pause still records its speed but keeps the skeleton frozen.
			if(isPause == false)
				mBattleUnit.modelSkeleton.timeScale = animationSpeed;
			else
				mBattleUnit.modelSkeleton.timeScale = 0;

			entry = mBattleUnit.modelSkeleton.state.SetAnimation(0, type.ToString(), isLoop);
			return entry;
		}

		/// <param name="isLoop">해당 액션에 루프 옵션 기본 값은 false, 만일 해당 액션에 루프 옵션이 무시 되어야 한다면 true</param>
		public TrackEntry AddAnimation(BattleUnitAnimationType type, bool isLoop = false, float speed = 1f)
		{
			// 유닛 정보가 없는 에러
			if (mBattleUnit == null)
			{
				return null;
			}

			// 유닛 스파인 오브젝트가 없는 에러
			if (mBattleUnit.modelSkeleton == null)
			{
				return null;
			}

			/// 유닛 스파인 에니메이션에 해당 타입이 없어 플레이 하지 못하는 상황
			if (FindAnimation(type) == null)
			{
				return null;
			}

			TrackEntry entry = null;
			animationSpeed = speed;
			currentAnimationType = type;
			this.isLoop = isLoop;
			if (isPause == false)
				mBattleUnit.modelSkeleton.timeScale = animationSpeed;
			else
				mBattleUnit.modelSkeleton.timeScale = 0;

			// Queued after the current entry with zero delay; the stored type and speed already
			// describe the queued one even though it has not started.
			entry = mBattleUnit.modelSkeleton.state.AddAnimation(0, type.ToString(), isLoop, 0);
			return entry;
		}
		
		public Spine.Animation FindAnimation(BattleUnitAnimationType type)
		{
			// Looks up by the enum name, so enum members must match Spine animation names exactly.
			return mBattleUnit.modelSkeleton.SkeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation(type.ToString());
		}
	}
}

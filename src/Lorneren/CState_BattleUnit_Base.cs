/*
 * Gives every battle unit state a lazily cached ownerUnit, which is the FSM's owner cast to
 * BattleUnit on first use; later changes to ownerObject are not seen.
 */
using UnityEngine;

namespace Lorneren
{
	/// <summary>
	/// Battle unit 的 基本State
	/// </summary>
	public abstract class CState_BattleUnit_Base : CState
	{
		private BattleUnit mCachedOwner;
		protected BattleUnit ownerUnit
		{
			get
			{
				if (mCachedOwner == null)
				{
					mCachedOwner = (BattleUnit)ownerFSM.ownerObject;
				}

				return mCachedOwner;
			}
		}

		protected CState_BattleUnit_Base() { }

		protected override void _Update()
		{
			base._Update();
		}
	}
}

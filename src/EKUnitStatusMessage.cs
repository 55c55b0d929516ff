/*
 * Queues status messages for one battle unit and plays them one at a time on a Spine skeleton,
 * switching its skin to the message's enum name and holding each for about 0.667 seconds.
 * ShowMessage enqueues a message and activates the object, and Update does the rest. If the owner
 * is null or inactive, or the queue is empty, Update clears all state and deactivates the object.
 * So init must set the owner before the next Update, or the message is dropped.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class EKUnitStatusMessage : MonoBehaviour {
	[HideInInspector]
	public Lorneren.BattleUnit owner;

	public enum MessageType {
		none = 0,
		buff_Atk_up,
		buff_Def_up,
		buff_Acc_up,
		buff_Evasion_up,
		buff_Skillactication_up,
		buff_Fixeddamage_up,
		buff_Speed_up,
		debuff_Atk_down,
		debuff_Def_down,
		debuff_Acc_down,
		debuff_Evasion_down,
		debuff_Skillactication_down,
		debuff_Fixeddamage_down,
		debuff_Speed_down,
		debuff_Posion,
		debuff_Stun,
	}

	/// <summary>
	/// The head of the queue stays in place while it is shown and is dequeued only when its timer
	/// runs out.
	/// </summary>
	Queue<MessageType> mMessageQueue = new Queue<MessageType>();

	public Spine.Unity.SkeletonAnimation messageObj;
	float mDelayTime = 0.667f;
	float mDelayTimer;

	MessageType currentMessage;

	public void init(Lorneren.BattleUnit unit) {
		this.owner = unit;
	}

	public void ShowMessage(MessageType message) {
		mMessageQueue.Enqueue(message);

		gameObject.SetActive(true);
	}

	public void Update() {
		if(owner != null && owner.isActive && mMessageQueue.Count > 0) {
			if(currentMessage == MessageType.none) {
				currentMessage = mMessageQueue.Peek();
				mDelayTimer = mDelayTime;

				// The skin name is the enum member's text, for example "buff_Atk_up", so each
				// member needs a skin with exactly that name.
				messageObj.skeleton.SetSkin(currentMessage.ToString());
				messageObj.state.SetAnimation(0, "animation", false);
			}
			else {
				mDelayTimer -= Time.deltaTime;
				if(mDelayTimer <= 0) {
					mMessageQueue.Dequeue();
					currentMessage = MessageType.none;
				}
			}
		}
		else {
			currentMessage = MessageType.none;
			mMessageQueue.Clear();
			mDelayTimer = 0;

			gameObject.SetActive(false);
		}
	}
}

/*
 * Fires the BulletObject children according to bulletType, inside an _Action coroutine. Throw and
 * the default per-target case pair bullet j with target j, up to the smaller count, and wait
 * delayActionTime between targets. The three position-show cases fire every bullet at once at a
 * single point with the whole target list. In each case only the last bullet fired gets a
 * callback, which clears the coroutine handle and calls EndAction, so the action ends when that
 * bullet reports it is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Lorneren
{
	public class SpineActionObject : ActionObject
	{
		/// <summary>
		/// TargetShow has no case of its own and is handled by the default branch.
		/// </summary>
		public enum BulletType
		{
			TargetShow,
			Throw,
			ActionPointShow,
			AreaCenterShow,
			StageCenterShow,
		}

		public BulletType bulletType;
		public float throwSpeed = 1f;
		public List<BulletObject> bulletObjects = new List<BulletObject>();

		public float delayActionTime;

		/// <summary>
		/// Handle of the running _Action. A bullet's end callback clears it before calling
		/// EndAction, so EndAction does not stop the coroutine.
		/// </summary>
		Coroutine actionCroutine = null;

		public override void Init()
		{
			base.Init();

			bulletObjects = new List<BulletObject>(transform.GetComponentsInChildren<BulletObject>());
			for (int i = 0; i < bulletObjects.Count; i++) {
				bulletObjects[i].spineActionObject = this;
			}
		}

		public override void StartAction(BattleAction action, System.Action callBack)
		{
			// Stopping first keeps a repeated StartAction from running two _Action coroutines.
			if (actionCroutine != null) {
				StopCoroutine(actionCroutine);
			}

			base.StartAction(action, callBack);

			actionCroutine = StartCoroutine(_Action());
		}

		public override void SetPause(bool isPause)
		{
			base.SetPause(isPause);
			
			for (int i = 0; i < bulletObjects.Count; i++) {
				bulletObjects[i].SetPause(isPause);
			}
		}

		public override void EndAction()
		{
			base.EndAction();

			if (actionCroutine != null) {
				StopCoroutine(actionCroutine);
			}

			actionCroutine = null;
		}

		/// <summary>
		/// Stops the coroutine and hides every bullet; it does not call EndAction.
		/// </summary>
		public override void HideObject()
		{
			if (actionCroutine != null) {
				StopCoroutine(actionCroutine);
			}
			
			actionCroutine = null;

			for (int i = 0; i < bulletObjects.Count; i++) {
				bulletObjects[i].HideBullet();
			}
		}

		IEnumerator _Action()
		{
			switch (bulletType) {
				case BulletType.Throw:
					// 던지기 액션
					for (int j = 0; j < battleAction.caster.targetUnits.Count; j++) {
						if (j < bulletObjects.Count) {
							// The last bullet is at index min(targets, bullets) - 1; with no
							// targets, no bullet fires and no callback is set.
							if (j != Mathf.Min(battleAction.caster.targetUnits.Count, bulletObjects.Count) - 1) {
								bulletObjects[j].ThrowWeapon(
									battleAction.caster.objectSize.ActionPointTransform != null ? battleAction.caster.objectSize.ActionPointTransform.position : battleAction.caster.centerPos, 
									battleAction.caster.targetUnits[j], 
									1,
									battleAction
								);
							} else {
								bulletObjects[j].ThrowWeapon(
									battleAction.caster.objectSize.ActionPointTransform != null ? battleAction.caster.objectSize.ActionPointTransform.position : battleAction.caster.centerPos, 
									battleAction.caster.targetUnits[j], 
									1,
									battleAction,
									() => {
										actionCroutine = null;
										EndAction();
									}
								);
							}
						}

						yield return new WaitForSeconds(delayActionTime);
					}
				break;

				case BulletType.ActionPointShow:
					//actionpoint 위치 보여주기 액션
					for (int j = 0; j < bulletObjects.Count; j++) {
						if (j != bulletObjects.Count - 1) {
							bulletObjects[j].ShowWeapon(
								battleAction.caster.objectSize.ActionPointTransform != null ? battleAction.caster.objectSize.ActionPointTransform.position : battleAction.caster.centerPos, 
								battleAction.caster.targetUnits, 
								battleAction
							);
						} else {
							bulletObjects[j].ShowWeapon(
								battleAction.caster.objectSize.ActionPointTransform != null ? battleAction.caster.objectSize.ActionPointTransform.position : battleAction.caster.centerPos, 
								battleAction.caster.targetUnits, 
								battleAction,
								() => {
									actionCroutine = null;
									EndAction();
								}
							);
						}
					}
				break;
				
				case BulletType.AreaCenterShow:
					//area center 위치 보여주기 액션
					for (int j = 0; j < bulletObjects.Count; j++) {
						if (j != bulletObjects.Count - 1) {
							bulletObjects[j].ShowWeapon(
								battleAction.caster.targetUnit.currentCamp == TObject.CampType.Player ? BattleStage.Instance.playerAreaCenterPos.position : BattleStage.Instance.enemyAreaCenterPos.position, 
								battleAction.caster.targetUnits, 
								battleAction
							);
						} else {
							bulletObjects[j].ShowWeapon(
								battleAction.caster.targetUnit.currentCamp == TObject.CampType.Player ? BattleStage.Instance.playerAreaCenterPos.position : BattleStage.Instance.enemyAreaCenterPos.position, 
								battleAction.caster.targetUnits, 
								battleAction,
								() => {
									actionCroutine = null;
									EndAction();
								}
							);
						}
					}
				break;
				
				case BulletType.StageCenterShow:
					//stage center 위치 보여주기 액션
					for (int j = 0; j < bulletObjects.Count; j++) {
						if (j != bulletObjects.Count - 1) {
							bulletObjects[j].ShowWeapon(
								BattleStage.Instance.centerPos.position,
								battleAction.caster.targetUnits, 
								battleAction
							);
						} else {
							bulletObjects[j].ShowWeapon(
								BattleStage.Instance.centerPos.position, 
								battleAction.caster.targetUnits, 
								battleAction,
								() => {
									actionCroutine = null;
									EndAction();
								}
							);
						}
					}
				break;

				default:
					// 타겟 pos에서 터지기 액션
					for (int j = 0; j < battleAction.caster.targetUnits.Count; j++) {
						if (j < bulletObjects.Count) {
							if (j != Mathf.Min(battleAction.caster.targetUnits.Count, bulletObjects.Count) - 1) {
								bulletObjects[j].ShowWeapon(
									battleAction.caster.targetUnits[j].centerPos, 
									battleAction.caster.targetUnits[j], 
									battleAction
									);
							} else {
								bulletObjects[j].ShowWeapon(
									battleAction.caster.targetUnits[j].centerPos, 
									battleAction.caster.targetUnits[j], 
									battleAction,
									() => {
										actionCroutine = null;
										EndAction();
									}
									);
							}
						}

						yield return new WaitForSeconds(delayActionTime);
					}
				break;
			}
		}

	}
}

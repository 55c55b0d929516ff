/*
 * Drops the MetorObject children onto the target camp's area in three waves. Each wave spreads its
 * meteors evenly from the area's start x at areaGap spacing. The second wave is offset by a third
 * of a gap and delayed 0.2 seconds, and the third wave is offset back by a third and delayed 0.3
 * seconds. Each landing calls Hit, and each finished meteor calls CheckEndAction, which ends the
 * action once none is still moving.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lorneren
{
	public class MetorActionObject : ActionObject
	{
		public string hitEffect;
		public string hitSound;
		public string startSound;

		public List<MetorObject> metorObjects = new List<MetorObject>();
		public float defaultDownTime = 1;

		public bool isCross = true;

		public override void Init()
		{
			base.Init();

			// The meteors are the MetorObject children found at Init, and their count decides how
			// the waves are split.
			metorObjects = new List<MetorObject>(transform.GetComponentsInChildren<MetorObject>());
			for (int i = 0; i < metorObjects.Count; i++) {
				metorObjects[i].Init(this);
			}

			gameObject.SetActive(false);
		}

		public override void StartAction(BattleAction action, System.Action callBack)
		{
			base.StartAction(action, callBack);
			gameObject.SetActive(true);
			
			TObject.CampType targetCampType = action.caster.targetUnit.currentCamp;

			Transform areaStartPos = targetCampType == TObject.CampType.Player ? BattleStage.Instance.playerAreaStartPos : BattleStage.Instance.enemyAreaStartPos;
			Transform areaEndPos = targetCampType == TObject.CampType.Player ? BattleStage.Instance.playerAreaEndPos : BattleStage.Instance.enemyAreaEndPos;

			float startPos = areaStartPos.position.x;
			// With 9 meteors over a width of 6, each wave has 3 and areaGap is 2, so wave one
			// lands at start, start+2 and start+4.
			float areaGap = (areaEndPos.position.x - areaStartPos.position.x) / (metorObjects.Count / 3);

			for (int i = 0; i < Mathf.FloorToInt(metorObjects.Count / 3); i++) {
				// The i % 3 term adds 0, 0.1 or 0.2 of defaultDownTime, so neighbouring meteors
				// land at different moments.
				float downTime = defaultDownTime + Util.Rand(0, Mathf.FloorToInt(defaultDownTime * 2)) / 10f + (i % 3) * (defaultDownTime * 0.1f);
				// The start height is 10 to 11 above the landing point, plus 0, 2 or 4 depending
				// on i % 3.
				float startTime = Util.RandFloat(10f, 11) + (i % 3) * 2;
				float cross = isCross ? startTime : 0;

				metorObjects[i].SetDir(targetCampType);
				
				// Against the player the meteor starts to the right of its landing x and against
				// the enemy to the left, so with isCross it falls diagonally.
				metorObjects[i].ShowObject(
					new Vector3(targetCampType == TObject.CampType.Player ? startPos + cross : startPos - cross, areaStartPos.position.y + startTime, 0), 
					new Vector3(startPos, areaStartPos.position.y, 0),
					0,
					downTime,
					() => {
						CheckEndAction();
					}
				);
				
				startPos += areaGap;
			}
			
			startPos = areaStartPos.position.x + (areaGap / 3);
			// This pass uses the second third of the meteors, so it does not restart those of the
			// first pass.
			for (int i = Mathf.FloorToInt(metorObjects.Count / 3); i < Mathf.FloorToInt(metorObjects.Count / 3) * 2; i++) {
				float downTime = defaultDownTime + Util.Rand(0, Mathf.FloorToInt(defaultDownTime * 2)) / 10f + ((i + 1) % 3) * (defaultDownTime * 0.1f);
				float startTime = Util.RandFloat(10f, 11) + ((i + 1) % 3) * 2;
				float cross = isCross ? startTime : 0;

				metorObjects[i].SetDir(targetCampType);
				
				metorObjects[i].ShowObject(
					new Vector3(targetCampType == TObject.CampType.Player ? startPos + cross : startPos - cross, areaStartPos.position.y + startTime, 0), 
					new Vector3(startPos, areaStartPos.position.y, 0),				
					0.2f,
					downTime,
					() => {
						CheckEndAction();
					}
				);

				startPos += areaGap;
			}
			
			startPos = areaStartPos.position.x - (areaGap / 3);
			// This wave runs to the end of the list, so meteors left over by the integer division
			// by 3 fall here.
			for (int i = Mathf.FloorToInt(metorObjects.Count / 3) * 2; i < metorObjects.Count; i++) {
				float downTime = defaultDownTime + Util.Rand(0, Mathf.FloorToInt(defaultDownTime * 2)) / 10f + ((i + 2) % 3) * (defaultDownTime * 0.1f);
				float startTime = Util.RandFloat(10f, 11) + ((i + 2) % 3) * 2;
				float cross = isCross ? startTime : 0;

				metorObjects[i].SetDir(targetCampType);
				
				metorObjects[i].ShowObject(
					new Vector3(targetCampType == TObject.CampType.Player ? startPos + cross : startPos - cross, areaStartPos.position.y + startTime, 0), 
					new Vector3(startPos, areaStartPos.position.y, 0),
					0.3f,
					downTime,
					() => {
						CheckEndAction();
					}
				);

				startPos += areaGap;
			}
		}

		public override void SetPause(bool isPause)
		{
			base.SetPause(isPause);

			for (int i = 0; i < metorObjects.Count; i++) {
				metorObjects[i].SetPause(isPause);
			}
		}
		
		public override void EndAction()
		{
			base.EndAction();
			gameObject.SetActive(false);
		}

		public override void HideObject()
		{
			for (int i = 0; i < metorObjects.Count; i++) {
				metorObjects[i].HideObject();
			}
			gameObject.SetActive(false);
		}

		public void Hit(Vector3 hitPosition)
		{
			// The position is not used; ActionObject.Hit receives the number of meteors.
			base.Hit(metorObjects.Count);
		}

		public override void DestoryObject()
		{
			for (int i = 0; i < metorObjects.Count; i++) {
				metorObjects[i].StopAllCoroutines();
			}

			base.DestoryObject();
		}

		public void CheckEndAction()
		{
			for (int i = 0; i < metorObjects.Count; i++) {
				// MetorObject clears its handle before calling the end action, so the meteor
				// making this call already counts as stopped.
				if (metorObjects[i].isMove == true) {
					return;
				}
			}

			EndAction();
		}
	}
}

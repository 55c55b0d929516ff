/*
 * In Awake, lays the front and back tiles end to end and gives each tile its strip's total width
 * so BattleBG can wrap it. A coroutine then moves front tiles left at frontSpeed, back tiles by
 * the same step scaled by backSpeedFix, and registered map objects by the front step, once per
 * frame. Only one move runs at a time. The distance-limited move calls its callback when it
 * finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Lorneren
{
	public class BattleBGManager : MonoBehaviour
	{
		public List<BattleBG> frontBG = new List<BattleBG>();
		[Range(0.1f, 10)]
		public float frontSpeed = 6.0f;
		
		public List<BattleBG> backBG = new List<BattleBG>();
		[Range(0.0f, 2.0f)]
		public float backSpeedFix = 1.0f;

		public List<BattleMapObject> mapObjects = new List<BattleMapObject>();

		public Color bgColor;

		public void RegisterMapObject(BattleMapObject mapObject)
		{
			// Duplicates are ignored, so an object registered twice still moves only once per
			// frame.
			if (!mapObjects.Contains(mapObject)) {
				mapObjects.Add(mapObject);
			}
		}

		public void UnregisterMapObject(BattleMapObject mapObject)
		{
			if (mapObjects.Contains(mapObject)) {
				mapObjects.Remove(mapObject);
			}
		}

		public void HideEffectMapObject()
		{
			List<EffectObject> hideEffects = new List<EffectObject>();

			for (int i = 0; i < mapObjects.Count; i++) {
				EffectObject effectObject = mapObjects[i].GetComponent<EffectObject>();
				if (effectObject != null) {
					hideEffects.Add(effectObject);
				}
			}

			for (int i = 0; i < hideEffects.Count; i++) {
				hideEffects[i].HideObject();
			}
		}

		void Awake()
		{
			// set start pos
			float startPos = 0;
			// Example: front widths 10, 10 and 10 give x of 0, 10 and 20 and a mapSize of 30, so a
			// tile that passes x -10 jumps to about x 20.
			for (int i = 0; i < frontBG.Count; i++) {
				frontBG[i].cachedTransform.localPosition = new Vector3(startPos, 0, 0);
				startPos += frontBG[i].bgSize;
			}
			// A second pass is needed because the strip width is only known once every tile has
			// been placed.
			for (int i = 0; i < frontBG.Count; i++) {
				frontBG[i].SetMapSize(startPos);
			}
			
			startPos = 0;
			for (int i = 0; i < backBG.Count; i++) {
				backBG[i].cachedTransform.localPosition = new Vector3(startPos, 0, 0);
				startPos += backBG[i].bgSize;
			}
			for (int i = 0; i < backBG.Count; i++) {
				backBG[i].SetMapSize(startPos);
			}
		}

		public void SetBGColor(int mapType)
		{
			tk2dCamera.Instance.ScreenCamera.backgroundColor = bgColor;
		}

		/// <summary>
		/// Holds the single running move; both MoveObject overloads and StopObject cancel it first.
		/// </summary>
		Coroutine _moveCoroutine = null;
		public void MoveObject(float distance, System.Action endCallback)
		{
			if (_moveCoroutine != null) {
				StopCoroutine(_moveCoroutine);
			}
			_moveCoroutine = StartCoroutine(_MoveObject(distance, endCallback));
		}

		public void MoveObject()
		{
			if (_moveCoroutine != null) {
				StopCoroutine(_moveCoroutine);
			}
			_moveCoroutine = StartCoroutine(_MoveObject());
		}

		
		public void StopObject()
		{
			if (_moveCoroutine != null) {
				StopCoroutine(_moveCoroutine);
			}
			_moveCoroutine = null;
		}

		IEnumerator _MoveObject()
		{
			Vector3 translation = new Vector3(0, 0, 0);

			//move map
			while (true) {
				
				translation.x = -frontSpeed * Time.deltaTime;
				for (int i = 0; i < frontBG.Count; i++) {
					frontBG[i].Translate(translation);
				}
				
				for (int i = 0; i < backBG.Count; i++) {
					// Back tiles use the same step times backSpeedFix, so 0 holds them still and 2
					// doubles their speed.
					backBG[i].Translate(translation * backSpeedFix);
				}
				
				for (int i = 0; i < mapObjects.Count; i++) {
					mapObjects[i].Translate(translation);
				}
				
				yield return null;
			}
		}
		
		IEnumerator _MoveObject(float distance, System.Action endCallback)
		{
			float totalMoveDistance = 0;
			Vector3 translation = new Vector3(0, 0, 0);
			
			//move map
			while (totalMoveDistance < distance) {

				translation.x = Mathf.Min(-frontSpeed * Time.deltaTime, distance - totalMoveDistance);
				// Each frame the step is frontSpeed times deltaTime to the left, and its absolute
				// size is added to the total until the total reaches distance.
				totalMoveDistance += Mathf.Abs(translation.x);

				for (int i = 0; i < frontBG.Count; i++) {
					frontBG[i].Translate(translation);
				}
				
				for (int i = 0; i < backBG.Count; i++) {
					backBG[i].Translate(translation * backSpeedFix);
				}
				
				for (int i = 0; i < mapObjects.Count; i++) {
					mapObjects[i].Translate(translation);
				}
				
				yield return null;
			}

			// Cleared before the callback, so a MoveObject started from the callback keeps its new
			// handle.
			_moveCoroutine = null;

			if (endCallback != null) endCallback();
		}
	}
}

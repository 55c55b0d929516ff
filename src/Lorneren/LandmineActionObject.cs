/*
 * Shows its child LandmineObjects one after another in the target side's area for a battle action,
 * waiting each mine's delayTime between them. The action ends when the last mine reports back. The
 * object stays inactive outside an action, and pause, hide and destroy calls are passed on to
 * every mine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren
{
    public class LandmineActionObject : ActionObject
    {
        public List<LandmineObject> landmines = new List<LandmineObject>();
        public Transform landmineArea;
        public string hitEffect;
        public string hitSound;
        public string startSound;

        private Coroutine actionCroutine;

        public override void Init()
        {
            base.Init();
            // Mines are gathered from the children only here, so the list reflects the hierarchy
            // at Init time.
            landmines = new List<LandmineObject>(transform.GetComponentsInChildren<LandmineObject>());
            for (int i = 0; i < landmines.Count; ++i)
            {
                landmines[i].Init(this);
            }
            gameObject.SetActive(false);
        }

        public override void StartAction(BattleAction action, Action callBack)
        {
            base.StartAction(action, callBack);
            gameObject.SetActive(true);

            // A restart stops the previous sequence so two sequences do not run at once.
            if (actionCroutine != null)
            {
                StopCoroutine(actionCroutine);
            }
            actionCroutine = StartCoroutine(_Action());
        }

        public override void SetPause(bool isPause)
        {
            base.SetPause(isPause);
            for (int i = 0; i < landmines.Count; ++i)
            {
                landmines[i].SetPause(isPause);
            }
        }

        public override void EndAction()
        {
            base.EndAction();
            if (actionCroutine != null)
            {
                StopCoroutine(actionCroutine);
            }
            actionCroutine = null;
            gameObject.SetActive(false);
        }

        public override void HideObject()
        {
            for (int i = 0; i < landmines.Count; ++i)
            {
                landmines[i].HideObject();
            }
            if (actionCroutine != null)
            {
                StopCoroutine(actionCroutine);
            }
            actionCroutine = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Reports a hit count equal to the number of mines.
        /// </summary>
        public void Hit(Vector3 hitPosition)
        {
            //Hit처리
            Hit(landmines.Count);
        }

        public override void DestoryObject()
        {
            for(int i = 0; i <landmines.Count; ++i)
            {
                // Each mine's coroutines are stopped before the base destroys the object.
                landmines[i].StopAllCoroutines();
            }

            base.DestoryObject();
        }

        private IEnumerator _Action()
        {
            // Read when the sequence starts, so the area follows the caster's target at that
            // moment, and the caster must have a target.
            TObject.CampType targetCampType = battleAction.caster.targetUnit.currentCamp;

            landmineArea.position = targetCampType == TObject.CampType.Player ? BattleStage.Instance.playerAreaCenterPos.position : BattleStage.Instance.enemyAreaCenterPos.position;
            // Turns the area 180 degrees about y when the target camp is Enemy.
            landmineArea.localRotation = Quaternion.Euler(new Vector3(0.0f, (targetCampType == TObject.CampType.Enemy ? 180 : 0), 0.0f));

            for (int i = 0; i < landmines.Count; ++i)
            {
                // The start sound plays once per mine, not once per action.
                if (!string.IsNullOrEmpty(startSound))
                {
                    SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, startSound);
                }
                if (i != landmines.Count - 1)
                {
                    landmines[i].ShowObject();
                }
                else
                {
                    // Only the last mine gets the callback that ends the action.
                    landmines[i].ShowObject(() => { EndAction(); });
                }
                // Also waits after the last mine, although EndAction from that mine's callback
                // stops this sequence when it runs.
                yield return new WaitForSeconds(landmines[i].delayTime);
            }
        }
    }
}

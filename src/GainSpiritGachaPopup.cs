/*
 * Runs the reveal sequence after spirits are gained, one spirit at a time, with an optional grid
 * of all of them. SetPopupInfo reads the list from the popup data, layers the spines and panels by
 * depth and shows the first spirit. Each later tap moves the shared pivot index forward and calls
 * nextSingle again. When pivot passes the end of the list, the end flag stops further taps.
 * showMulti swaps the single view for the grid.
 */
using UnityEngine;
using System;
using Lorneren;
using Spine;
using Spine.Unity;
using System.Collections.Generic;

public class GainSpiritGachaPopup : PopupUI
{

		/// <summary>
		/// Front panel drawn at LowDepth + 3. It sits above the spirit info (+2) and the back spine
		/// (+1) but under the reveal effect spines (+5).
		/// </summary>
		public UIPanel m_frontPanel;
		[Header ("Single")]
		public SpiritInfoUI m_singleSpiritInfoUI;
		public GameObject m_singleObject;
		public GameObject m_singleMenuObject;
		public GameObject m_singleNextButtonObject;
		public UIGrid m_singleMenuGrid;
		public SkeletonAnimation m_backEffectSpine;
		/// <summary>
		/// Indexed by BgGrade - 1, so entry 0 plays for BgGrade 1, entry 1 for BgGrade 2, and so
		/// on.
		/// </summary>
		public SkeletonAnimation[] m_singleEffectSpines;
		[Header ("Multi")]
		public GameObject m_multiObject;
		public SpiritInfoUI[] m_multiCells;

		/// <summary>
		/// Index of the spirit now on show. It starts at 0 and only ever goes up.
		/// </summary>
		private int pivot;
		/// <summary>
		/// Set once pivot has run past the last spirit. Both tap handlers then return early.
		/// </summary>
		private bool end;

		private GainSpiritGachaPopupData m_popupData;
		private List<Spirit> m_spirits;

		public override void SetPopupInfo (PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
		{
				m_popupData = popupData as GainSpiritGachaPopupData;
				if (m_popupData) {
						m_spirits = m_popupData.list;
				}

				//set depth
				Util.SetSpineDepth (m_backEffectSpine, LowDepth + 1);
				for (int i = 0; i < m_singleEffectSpines.Length; i++) {
						Util.SetSpineDepth (m_singleEffectSpines [i], LowDepth + 5);
				}
				if (m_singleSpiritInfoUI) {
						m_singleSpiritInfoUI.SetDepth (LowDepth + 2);
				}
				if (m_frontPanel) {
						m_frontPanel.sortingOrder = LowDepth + 3;
						m_frontPanel.depth = LowDepth + 3;
				}
				for (int i = 0; i < m_multiCells.Length; i++) {
						m_multiCells [i].SetDepth (LowDepth + 2);
				}

				if (m_singleObject) {
						m_singleObject.SetActive (true);
				}

				//create click menu
				if (m_singleMenuObject) {
						// The menu, which includes view-all, appears only when more than one
						// spirit was gained. A single result is closed with onClickEmpty.
						m_singleMenuObject.SetActive (1 < m_spirits.Count);
				}

				// pivot is still 0 here, so this reveals the first spirit.
				nextSingle ();
  
				base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
		}

		private void nextSingle ()
		{
				// With 3 spirits, pivot 0, 1 and 2 each reveal a spirit. The tap that raises pivot
				// to 3 takes the else branch and ends the sequence.
				if (m_spirits.Count > pivot) {
						var spirit = m_spirits [pivot];
						if (spirit) {
								//effect
								var effectSpine = m_singleEffectSpines [spirit.SpiritData.BgGrade - 1];
								if (effectSpine) {
										// Initialize(true) resets the skeleton so the one-shot
										// animation starts from its first frame on every reveal.
										effectSpine.Initialize (true);
										effectSpine.state.Complete += (trackEntry) => {

										};
										effectSpine.state.SetAnimation (0, "animation", false);
								}

								setSingleSpiritInfo (spirit);
                // The sound depends on grade, not BgGrade. Grade 5 and grade 6 each get their own
                // sound, and every other grade gets the default.
                if(spirit.SpiritData.grade == 5) {
                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "dragon_3", false);
                } else if(spirit.SpiritData.grade == 6) {
                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "dragon_5", false);
                } else {
                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "spirit_bomb", false);
                }
								
						}
				} else {
						Debug.Log ("End");
						end = true;
						if (m_singleNextButtonObject) {
								m_singleNextButtonObject.SetActive (false);
						}
						if (m_singleMenuGrid) {
								// The next button was just hidden, so the grid is laid out again
								// to close the gap it left.
								m_singleMenuGrid.Reposition ();
						}
				}
		}

		private void showMulti ()
		{
				if (m_singleObject) {
						m_singleObject.SetActive (false);
				}
				if (m_multiObject) {
						m_multiObject.SetActive (true);
				}

				// Fills only as many cells as there are spirits. Any cells past the end of the
				// list are left as they are.
				for (int i = 0; i < m_multiCells.Length; i++) {
						if (i < m_spirits.Count) {
								m_multiCells [i].Show (m_spirits [i]);
						}
				}
		}

		private void setSingleSpiritInfo (Spirit sp)
		{
				if (sp) {
						if (m_singleSpiritInfoUI) {
								m_singleSpiritInfoUI.Show (sp);
						}
						if (m_backEffectSpine) {
								m_backEffectSpine.Initialize (true);
								// Loops the background animation named after the background grade,
								// such as "result_3" for BgGrade 3.
								m_backEffectSpine.state.SetAnimation (0, string.Format ("result_{0}", sp.SpiritData.BgGrade), true);
						}
				}
		}

		#region button event
		public void onClickNext ()
		{
				SoundManager.instance.PlayUISound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString (), false);

				if (end) {
						return;
				}

				pivot++;

				nextSingle ();
		}

		public void onClickViewAll ()
		{
				SoundManager.instance.PlayUISound (SoundManager.SoundType.effect, "legendary_get", false);
				showMulti ();
		}

		public void onClickEmpty ()
		{
				SoundManager.instance.PlayUISound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString (), false);

				if (end) {
						return;
				}
				// With zero or one spirit, tapping the empty area closes the popup. With more, it
				// acts like the next button.
				if (1 >= m_spirits.Count) {
						HideUI ();
				} else {
						pivot++;
						nextSingle ();
				}
		}
		#endregion
}

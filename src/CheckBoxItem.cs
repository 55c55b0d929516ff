/*
 * Tracks one checkbox's checked state and shows or hides m_selectGameObject when that state
 * changes; a click plays a sound and passes this item to m_checkBoxTools to handle.
 */
using UnityEngine;
using System.Collections;

public class CheckBoxItem : MonoBehaviour {
	public int Index = -1;
	public GameObject m_selectGameObject;
	public CheckBoxTools m_checkBoxTools;
	public bool isCheck = false;
	public bool isStartCheck = false;
	// Use this for initialization
	void Start () {
		if (isStartCheck)
		{
			StartCoroutine(StartCheckNextFrame());
		}
	}

	/// <summary>
	/// Waits one frame, then acts as a real click, so the click sound plays too.
	/// </summary>
	private IEnumerator StartCheckNextFrame () {
		yield return null;
		onClickButton();
	}
	
	public void Select(){

		// A repeated call changes nothing, so the object is only switched on a real change.
		if (isCheck) {
			return;
		}
		isCheck = true;
	
		if (m_selectGameObject) {
			m_selectGameObject.SetActive (true);
		}
	}
	public void Unselect(){
		if (!isCheck) {
			return;
		}
		isCheck = false;
		if (m_selectGameObject) {
			m_selectGameObject.SetActive (false);
		}

	}
	public void onClickButton(){
		SoundManager.instance.PlaySound (SoundManager.SoundType.effect, "btn_main", false);
		if (m_checkBoxTools) {
			m_checkBoxTools.onSelect (this);
		}
	}
}

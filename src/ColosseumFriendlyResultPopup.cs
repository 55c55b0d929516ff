/*
 * Result screen for a friendly PvP match. On setup it reads the result from the BattleStage record
 * manager, plays a matching sound and shows the title Spine with a result-named skin. Destroying
 * it respawns the player unit, hides the enemy unit and reopens the PvP menu.
 */
using Lorneren;
using Spine.Unity;
using UnityEngine;

public class ColosseumFriendlyResultPopup : PopupUI
{
	public SkeletonAnimation m_titleSpine;

	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
        var info = Lorneren.BattleStage.Instance.recordManager.resultInfo;
        // A win maps to "victory"; any other result uses its enum name as text, in both the sound
        // name and the skin name.
        string soundName = string.Format("vs_{0}", info.pvpResult == Lorneren.PVPResult.win ? "victory" : info.pvpResult.ToString());
        Debug.Log(soundName);
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, soundName);

		if(m_titleSpine)
        {
            var render = m_titleSpine.GetComponent<MeshRenderer>();
            if(render)
            {
                // Sorts the Spine mesh one above the popup's base depth, so the title draws over
                // it.
                render.sortingOrder = LowDepth + 1;
            }

            m_titleSpine.initialSkinName = info.pvpResult == Lorneren.PVPResult.win ? "victory" : info.pvpResult.ToString();
			m_titleSpine.Initialize(true);
			// "start" plays once, then "idle" is queued to loop after it.
			m_titleSpine.state.SetAnimation(0, "start", false);
            m_titleSpine.state.AddAnimation(0, "idle", true, 0);
		}

		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The stage calls are guarded by HasInstance, so nothing is touched when no stage exists.
        if (Lorneren.BattleStage.HasInstance)
        {
            Lorneren.BattleStage.Instance.RespawnPlayerUnit();
            Lorneren.BattleStage.Instance.HideEnemyUnit();
        }

        UI_Singleton<PvpUI>.Instance.ShowMenuPopup();
    }

    public void onClickToMain()
    {
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

		HideUI();
    }
}

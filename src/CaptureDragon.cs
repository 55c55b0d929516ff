/*
 * Shows a capturable dragon and steps it through CaptureStatus. Appear loads its front Spine model
 * and a grade-coloured back effect. Ready, accepted only from Appear, shows the capture message.
 * Capture plays the blast, reports the result and resets the status to None. Hide deactivates
 * every part and also resets the status.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using Lorneren;

public class CaptureDragon : MonoBehaviour
{
	public enum CaptureStatus
	{
		None,
		Appear,
		Ready,
		End
	}
	public CaptureStatus captureStatus;
	public SkeletonAnimation captureDragon;
	public SkeletonAnimation captureMessage;
	public SkeletonAnimation backEffect;

	Lorneren.SpineEffect capture_result;

	DragonData m_dragonData;

	public void Appear(DragonData dragonData, Vector3 position)
	{
		m_dragonData = dragonData;
		if ( m_dragonData != null )
		{
			// z is copied from y, so an appearance at y = -3 sits at z = -3 and depth follows
			// height on screen.
			position.z = position.y;
			transform.position = position;
			gameObject.SetActive(true);
			captureMessage.gameObject.SetActive(false);
			captureDragon.gameObject.SetActive(true);
			captureDragon.skeletonDataAsset = DataExtension.GetSpineData_Front(m_dragonData);
			// The model is initialised and set idling only when a Spine asset was found for this
			// dragon.
			if( captureDragon.skeletonDataAsset )
			{
				captureDragon.initialSkinName = DataExtension.GetSkinName_Front(m_dragonData);

				captureDragon.Initialize(true);
				captureDragon.state.SetAnimation(0, "idle", true);
			}
			// Grade picks the back effect: 4 or more gives red, 3 gives blue, and anything lower
			// stays green.
			string strSkinName = "green";
			if (m_dragonData.grade >= 4)
			{
				strSkinName = "red";
			}
			else if (m_dragonData.grade >= 3)
			{
				strSkinName = "blue";
			}
			
			backEffect.state.SetAnimation(0, strSkinName, true);




            captureStatus = CaptureStatus.Appear;
		}
		else
		{
			// Null dragon data hides every part and leaves the status at None, so a later Ready
			// does nothing.
			gameObject.SetActive(false);
			captureMessage.gameObject.SetActive(false);
			captureDragon.gameObject.SetActive(false);
			captureStatus = CaptureStatus.None;
		}
	}

	public void Ready()
	{
		if (captureStatus != CaptureStatus.Appear)
		{
			return;
		}

		captureMessage.gameObject.SetActive(true);
		captureStatus = CaptureStatus.Ready;
		captureMessage.state.SetAnimation(0, "start", false);
		captureMessage.state.AddAnimation (0, "idle", true, 0.0f);
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "capture_text");
	}

	public void Capture(bool isSuccess)
	{
		SpineEffect boomEffect = Singleton<EffectObjectPool>.Instance.ShowObject("capture_boom", BattleStage.Instance.Stage, transform.position) as SpineEffect;
		if (boomEffect != null)
		{
			boomEffect.isAutoDestory = false;
			boomEffect.cachedTransform.localScale = new Vector3(2f, 2f, 2f);
			boomEffect.PlayAnimation("animation", false);
		}
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, "hit_bomb");
		// The dragon model stays visible only on a successful capture.
		captureDragon.gameObject.SetActive(isSuccess);
		captureMessage.state.SetAnimation (0, "end", false);
		UI_Singleton<GameLayer>.Instance.ShowCaptureEffect(m_dragonData, isSuccess);
		DDUser.Instance.RefreshCaptureDragonInventory();
		End();
    }

	public void End()
	{
		captureStatus = CaptureStatus.None;
	}

	public void Hide()
	{
		if (capture_result != null)
		{
			capture_result.HideObject();
		}
		gameObject.SetActive(false);
		captureMessage.gameObject.SetActive(false);
		captureDragon.gameObject.SetActive(false);
		captureStatus = CaptureStatus.None;
	}
}

/*
 * A sprite button that plays the main button sound on click and reports its own index to the
 * owning toggle group, if one is set.
 */
using UnityEngine;
public class dhToggleButton : dhUISpriteButton {
	public int index;
	public dhToggleButtons toggleButtons;
	public void onClick() {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (toggleButtons) {
            toggleButtons.Select(index);
        }
	}
}

/// <summary>
/// Carries the score given to its constructor; only subclasses can change it.
/// </summary>
public class InfinityTowerResultPopupData : PopupData
{
	public InfinityTowerResultPopupData(int score) {
		this.score = score;
	}

	public int score { get; protected set; }
}

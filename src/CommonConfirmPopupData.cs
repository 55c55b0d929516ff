/// <summary>
/// Holds the title, description, button captions and Type that CommonConfirmPopup displays; type
/// defaults to None, but the constructor always overwrites it.
/// </summary>
public class CommonConfirmPopupData : PopupData
{
	public string title;
	public string desc;
	public string okText;
	public string noText;
	public CommonConfirmPopup.Type type = CommonConfirmPopup.Type.None;

	public CommonConfirmPopupData(string title, string desc, string okText, string noText, CommonConfirmPopup.Type type)
	{
		this.title = title;
		this.desc = desc;
		this.okText = okText;
		this.noText = noText;
		this.type = type;
	}
}

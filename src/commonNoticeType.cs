public enum commonNoticeType
{
	friend,
}

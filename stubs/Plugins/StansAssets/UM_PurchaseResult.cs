// Stands in for Ultimate Mobile's purchase result with its Google Play and App Store parts.
public class GooglePurchaseTemplate
{
	public string OrderId = string.Empty;
	public string Token = string.Empty;
	public string DeveloperPayload = string.Empty;
	public string SKU = string.Empty;
}

public class IOSStoreKitResult
{
	public string ProductIdentifier = string.Empty;
	public string Receipt = string.Empty;
}

public class UM_PurchaseResult
{
	public bool isSuccess;
	public GooglePurchaseTemplate Google_PurchaseInfo = new GooglePurchaseTemplate();
	public IOSStoreKitResult IOS_PurchaseInfo = new IOSStoreKitResult();
}

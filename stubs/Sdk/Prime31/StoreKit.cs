// Stand-in for Prime31's StoreKit plugin (iOS in-app purchases): the product and transaction records the
// scripts read. Nothing in this build asks the App Store for them.
public class StoreKitProduct
{
	public string productIdentifier;
	public string title;
	public string price;
	public string currencyCode;
}

public class StoreKitTransaction
{
	public string productIdentifier;
}

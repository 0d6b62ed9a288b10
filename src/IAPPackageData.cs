/*
 * Defines serializable records for package prices and for each product's shared, Android and iOS
 * IDs.
 */
using UnityEngine;
using UnityEngine.Purchasing;

[System.Serializable]
public class IAPPackageData{
	public string packageID;
	public float packagePrice;
}

[System.Serializable]
public class IAPItem{
	
	public string productID;
	public string androidProductID;
	public string iosProductID;
}

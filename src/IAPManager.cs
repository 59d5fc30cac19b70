using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Single persistent store front. A purchase the store confirms raises OnPurchaseSuccess with its
/// product id; IAPReceiver grants it.
/// </summary>
public class IAPManager : MonoBehaviour {
    public static IAPManager instance;
    public static event Action<string> OnPurchaseSuccess;

	void Awake ()
	{
		if(instance==null)
		{
			instance =this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void BuyProductID (string productId)
	{
		Store.Purchase(productId, OnPurchased, OnPurchaseFailed);
	}

	public void RestorePurchases ()
	{
		Store.Restore(restored => print("Restore purchases : " + (restored ? "restored" : "nothing to restore")));
	}

	void OnPurchased (string productId)
	{
		if (OnPurchaseSuccess != null)
			OnPurchaseSuccess(productId);
	}

	void OnPurchaseFailed (string productId)
	{
		print("Purchase failed : " + productId);
	}
}

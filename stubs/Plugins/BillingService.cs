// Stand-in for the app store's billing service (product prices and in-app purchases). There is no
// store to pay: every purchase answers unpaid. Only a test's own call (PayNextPurchase, visible to
// the test assembly alone) can make one purchase of a product succeed.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Galtetor.Tests")]

public static class BillingService
{
	private static readonly HashSet<string> _paid = new HashSet<string>();

	/// <summary>The store's price of a product in its price tier (tier 1 = $0.99, tier 2 = $1.99…).</summary>
	public static string Price(string key, int tier)
	{
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "${0:0.00}", tier - 0.01m);
	}

	/// <summary>Buys the product; the callback gets whether it was paid.</summary>
	public static void Purchase(string key, Action<bool> callback)
	{
		bool paid = _paid.Remove(key);
		Debug.Log("Billing: " + key + (paid ? " paid" : " not paid"));
		callback(paid);
	}

	/// <summary>For tests only: the next purchase of the product is paid.</summary>
	internal static void PayNextPurchase(string key)
	{
		_paid.Add(key);
	}
}

/*
 * Tests BillingSecurityHelper with a fresh 1024-bit RSA key. The base64 public key is cut into
 * four pieces and passed to ReconstructEncodedPublicKey out of order. The orders JSON is signed
 * with SHA1 and PKCS#1 padding. A nonce is accepted once: after a good verification IsNonceKnown
 * is false, and the same data then gives null. With an empty signature only the canceled order
 * comes back, and a signature over other data gives null.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using SYVERIO.Util.Billing;
using Xunit;

public class BillingTests
{
	static string Orders (long nonce)
	{
		return "{\"nonce\":" + nonce + ",\"orders\":[{\"notificationId\":\"n1\",\"orderId\":\"o1\",\"packageName\":\"p\"," +
			"\"productId\":\"gold\",\"purchaseTime\":1000,\"purchaseState\":0,\"developerPayload\":\"dp\"}," +
			"{\"packageName\":\"p\",\"productId\":\"old\",\"purchaseTime\":2000,\"purchaseState\":1}]}";
	}

	[Fact]
	public void VerifiesSignedPurchasesOnly ()
	{
		using var rsa = RSA.Create (1024);
		var epk = Convert.ToBase64String (rsa.ExportSubjectPublicKeyInfo ());
		int q = epk.Length / 4;
		// q is a quarter of the key length, and the last piece takes whatever is left. For a
		// 216-character key, q is 54 and the pieces start at 108, 0, 162 and 54.
		// ReconstructEncodedPublicKey must put them back in that order.
		var pieces = new[] { epk.Substring (2 * q, q), epk.Substring (0, q), epk.Substring (3 * q), epk.Substring (q, q) };
		Assert.Equal (epk, BillingSecurityHelper.ReconstructEncodedPublicKey (pieces));
		Func<string, string> sign = d => Convert.ToBase64String (rsa.SignData (Encoding.ASCII.GetBytes (d), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));

		var nonce = BillingSecurityHelper.GenerateNonce ();
		var data = Orders (nonce);
		var list = BillingSecurityHelper.VerifyPurchases (epk, data, sign (data));
		Assert.Equal (2, list.Count);
		Assert.Equal (PurchaseState.Purchased, list [0].PurchaseState);
		Assert.Equal ("gold", list [0].ProductId);
		Assert.Equal ("o1", list [0].OrderId);
		Assert.Equal ("dp", list [0].Payload);
		Assert.Equal (1000L.FromEpoch (), list [0].PurchaseTime);
		Assert.Equal (PurchaseState.Canceled, list [1].PurchaseState);
		Assert.False (BillingSecurityHelper.IsNonceKnown (nonce));
		Assert.Null (BillingSecurityHelper.VerifyPurchases (epk, data, sign (data)));

		data = Orders (BillingSecurityHelper.GenerateNonce ());
		list = BillingSecurityHelper.VerifyPurchases (epk, data, "");
		Assert.Equal ("old", Assert.Single (list).ProductId);

		data = Orders (BillingSecurityHelper.GenerateNonce ());
		Assert.Null (BillingSecurityHelper.VerifyPurchases (epk, data, sign (data + " ")));
		Assert.True (BillingSecurityHelper.Verify (BillingSecurityHelper.GeneratePublicKey (epk), data, sign (data)));
	}
}

/*
 * Checks signed purchase data before it is used. GenerateNonce creates a random 64-bit value and
 * records it in a static list. VerifyPurchases accepts a JSON payload only if its nonce is in that
 * list, and removes the nonce once the orders are read. The signature is checked with SHA1withRSA
 * against an RSA key decoded from Base64 X.509 form, which ReconstructEncodedPublicKey can first
 * assemble from pieces. Each order becomes a VerifiedPurchase, except that Purchased orders are
 * dropped when no signature was verified.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Java.Security;
using Java.Security.Spec;
using SYVERIO.Util.Data;
using SYVERIO.Util.Log;

namespace SYVERIO.Util.Billing {
    public sealed class BillingSecurityHelper {

        private static RandomNumberGenerator _random = new RNGCryptoServiceProvider();
        /// <summary>
        /// This list is shared by every caller in the process, and an entry stays until RemoveNonce
        /// is called for it.
        /// </summary>
        private static List<long> _knownNonces = new List<long>();

        private static readonly string KEY_FACTORY_ALGORITHM = "RSA";
        private static readonly string SIGNATURE_ALGORITHM = "SHA1withRSA";

        public static long GenerateNonce() {
            var buffer = new byte[8];
            _random.GetBytes(buffer);
            long data = BitConverter.ToInt64(buffer, 0);
            _knownNonces.Add(data);
            return data;
        }

        public static bool IsNonceKnown(long nonce) {
            return _knownNonces.Contains(nonce);
        }

        public static void RemoveNonce(long nonce) {
            _knownNonces.Remove(nonce);
        }

        public static string ReconstructEncodedPublicKey(string[] pieces) {
            StringBuilder keyP1 = new StringBuilder();
            // Odd-index pieces come first, then even-index ones: {"a","b","c","d"} gives "bdac".
            for (int i = 1; i < pieces.Length; i += 2) {
                keyP1.Append(pieces[i]);
            }
            for (int i = 0; i < pieces.Length; i += 2) {
                keyP1.Append(pieces[i]);
            }
            return keyP1.ToString();
        }

        public static IPublicKey GeneratePublicKey(string encodedPublicKey) {
            // Malformed Base64 throws here; nothing in this method catches it, so VerifyPurchases
            // passes the exception on to its caller.
            var decodedKey = Convert.FromBase64String(encodedPublicKey);
            var keyF = KeyFactory.GetInstance(KEY_FACTORY_ALGORITHM);
            return keyF.GeneratePublic(new X509EncodedKeySpec(decodedKey));
        }

        public static List<VerifiedPurchase> VerifyPurchases(string epk, string signedData, string signature) {

            if (signedData == null) {
                return null;
            }
            bool isVerifyOKSignature = false;
            // An empty signature skips verification and leaves isVerifyOKSignature false. A null
            // signature goes to Verify, whose Base64 decode of null throws inside its try, so this
            // method then returns null.
            if (!string.Empty.Equals(signature)) {
                var key = GeneratePublicKey(epk);
                isVerifyOKSignature = Verify(key, signedData, signature);

                if (!isVerifyOKSignature) {
                    Log.Log.Error("Signature doesn't match data");
                    return null;
                }
            }
            Log.Log.Debug("JSON Data {0}", signedData);
            Json.RemoveSurroundingQuotes = true;
            var dict = Json.Parse(signedData) as Dictionary<string, object>;
            // A missing nonce key, or a payload that does not parse to a dictionary, throws out of
            // this method because these lines sit outside the try.
            var nonce = long.Parse(dict["nonce"].ToString());
            // An unknown nonce gives null and leaves the nonce list unchanged.
            if (!IsNonceKnown(nonce)) {
                Log.Log.Error("Nonce is not known: " + nonce);
                return null;
            }

            var orders = dict["orders"] as List<object>;
            var verifiedPurchases = new List<VerifiedPurchase>();
            // An exception while reading any order stops the loop; orders read so far are still
            // returned and the nonce is still removed.
            try {
                foreach (var obj in orders) {
                    var item = obj as Dictionary<string, object>;
                    var state = (PurchaseState)int.Parse(item["purchaseState"].ToString());
                    var productId = item["productId"].ToString();
                    var packageName = item["packageName"].ToString();
                    var purchaseTime = long.Parse(item["purchaseTime"].ToString());
                    // A missing orderId becomes an empty string, a missing notificationId stays
                    // null, and a missing developerPayload is caught and stays null.
                    var orderId = "";
                    if (item.ContainsKey("orderId")) {
                        orderId = item["orderId"].ToString();
                    }
                    var notifyId = null as string;
                    if (item.ContainsKey("notificationId")) {
                        notifyId = item["notificationId"].ToString();
                    }
                    var developerPayload = null as string;
                    try {
                        developerPayload = item["developerPayload"].ToString();
                    } catch {
                    }
                    // Without a verified signature, only orders whose state is not Purchased are
                    // kept.
                    if (state == PurchaseState.Purchased && !isVerifyOKSignature) {
                        Log.Log.Error("Purchase State without Verification Signature. Ignoring.");
                    } else {
                        Log.Log.Debug("Adding Verified Purchase {0} {1}", productId, state.ToString());
                        verifiedPurchases.Add(new VerifiedPurchase(state, notifyId, productId, orderId, purchaseTime, developerPayload));
                    }
                }
            } catch (Exception x) {
                Log.Log.Error("JSON Parse Exception.", x);
            }

            RemoveNonce(nonce);

            return verifiedPurchases;
        }

        /// <summary>
        /// Hashes signedData as ASCII bytes and returns false on a mismatch or on any exception,
        /// logging both cases.
        /// </summary>
        public static bool Verify(IPublicKey pkey, string signedData, string signature) {
            Signature sig = null;
            try {
                sig = Signature.GetInstance(SIGNATURE_ALGORITHM);
                sig.InitVerify(pkey);
                sig.Update(Encoding.ASCII.GetBytes(signedData));
                if (!sig.Verify(Convert.FromBase64String(signature))) {
                    Log.Log.Error("Signature Verification Failed");
                    return false;
                }
                return true;
            } catch (Exception e) {
                Log.Log.Error("Exception when verifying", e);
            }
            return false;
        }
    }

    /// <summary>
    /// Represents an in-app billing purchase.
    /// </summary>
    public class VerifiedPurchase {

        public VerifiedPurchase(PurchaseState state, string notifyId, string productId,
            string orderId, long purchaseTime, string payload) {
            this.PurchaseState = state;
            NotifyId = notifyId;
            ProductId = productId;
            OrderId = orderId;
            // The raw purchaseTime number is turned into a DateTime by the FromEpoch extension.
            PurchaseTime = purchaseTime.FromEpoch();
            Payload = payload;
        }

        public PurchaseState PurchaseState { get; private set; }  // The Purchase State of the item
        public string NotifyId { get; private set; }        // The Notify Id.
        public string ProductId { get; private set; }       // The Product Id.
        public string OrderId { get; private set; }         // The unique order id of the transaction.
        public DateTime PurchaseTime { get; private set; }  // The time the product was purchased.
        public string Payload { get; private set; }        // The developer payload
    }
}

// Stand-in for the purchasing package's receipt validation (UnityEngine.Purchasing.Security): refuses every receipt;
// the tangle classes hold no keys.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt { }

	public enum GooglePurchaseState { Purchased }

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public GooglePurchaseState purchaseState { get; set; }
	}

	public class AppleInAppPurchaseReceipt : IPurchaseReceipt
	{
		public string productID { get; set; }
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		/// <summary>
		/// This stub throws for every receipt; the package's validator returns the receipt's
		/// purchases when its signature checks out.
		/// </summary>
		public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("Receipt refused: no keys to check it with.");
	}

	public static class GooglePlayTangle
	{
		public static byte[] Data() => new byte[0];
	}

	public static class AppleTangle
	{
		public static byte[] Data() => new byte[0];
	}
}

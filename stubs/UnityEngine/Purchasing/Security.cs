// Stand-in for the Unity IAP SDK: receipt validation. Nothing here validates a real receipt: the
// validator accepts only the receipts TestStore.CompletePurchase issued and rejects everything else.
using System;

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }

		DateTime purchaseDate { get; }

		string transactionID { get; }
	}

	public class IAPSecurityException : Exception
	{
	}

	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
		}

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			IPurchaseReceipt issued = TestStore.Issued(unityIAPReceipt);
			if (issued == null)
			{
				throw new IAPSecurityException();
			}
			return new IPurchaseReceipt[] { issued };
		}
	}

	// The store keys are not part of this stand-in: both are empty.
	public class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}
}

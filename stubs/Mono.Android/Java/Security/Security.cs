// Stand-in for Java's java.security KeyFactory, Signature, IPublicKey and java.security.spec.X509EncodedKeySpec:
// RSA keys and SHA1withRSA signatures by System.Security.Cryptography.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Java.Security
{
	public interface IPublicKey
	{
		RSA Rsa { get; }
	}

	class RsaPublicKey : Java.Lang.Object, IPublicKey
	{
		public RSA Rsa { get; set; }
	}

	public class KeyFactory : Java.Lang.Object
	{
		public static KeyFactory GetInstance (string algorithm)
		{
			if (algorithm != "RSA")
				throw new NotSupportedException (algorithm);
			return new KeyFactory ();
		}

		public IPublicKey GeneratePublic (Spec.X509EncodedKeySpec keySpec)
		{
			var rsa = RSA.Create ();
			rsa.ImportSubjectPublicKeyInfo (keySpec.GetEncoded (), out _);
			return new RsaPublicKey { Rsa = rsa };
		}
	}

	public class Signature : Java.Lang.Object
	{
		IPublicKey _key;
		readonly MemoryStream _data = new MemoryStream ();

		public static Signature GetInstance (string algorithm)
		{
			if (algorithm != "SHA1withRSA")
				throw new NotSupportedException (algorithm);
			return new Signature ();
		}

		public void InitVerify (IPublicKey key) { _key = key; _data.SetLength (0); }

		public void Update (byte[] data) { _data.Write (data, 0, data.Length); }

		public bool Verify (byte[] signature)
		{
			// The data is kept after this call, whereas Java's Verify resets to the state right
			// after InitVerify; without InitVerify this throws NullReferenceException.
			return _key.Rsa.VerifyData (_data.ToArray (), signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
		}
	}
}

namespace Java.Security.Spec
{
	public class X509EncodedKeySpec : Java.Lang.Object
	{
		readonly byte[] _encoded;

		public X509EncodedKeySpec (byte[] encodedKey) { _encoded = encodedKey; }

		public byte[] GetEncoded () { return _encoded; }
	}
}

/*
 * Encrypts and decrypts strings with Rijndael using a key built from the device's unique
 * identifier, so reading data back needs that same identifier. A lazily created component
 * singleton holds one encryptor and decryptor, and the static Encrypt and Decrypt reach them
 * through Instance, so the first call builds everything.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class DataProtector : MonoBehaviour {
	private static DataProtector instance;
	private ICryptoTransform encrypter, decrypter;

	public static DataProtector Instance {
		get {
			if (instance == null) {
				instance = new GameObject("DataProtector").AddComponent<DataProtector>();
				instance.transform.parent = GameManager.ManagerContainer;
				// Runs before Instance returns, so the transforms exist before any Encrypt or
				// Decrypt uses them.
				instance.Initialize();
			}
			return instance;
		}
	}

	void Initialize() {
		RijndaelManaged algorithm = new RijndaelManaged();
		algorithm.Key = GenerateKey();
		algorithm.Mode = CipherMode.ECB;
		algorithm.Padding = PaddingMode.PKCS7;
		encrypter = algorithm.CreateEncryptor();
		decrypter = algorithm.CreateDecryptor();
	}

	byte[] GenerateKey() {
		// Get the deviceId.
		string deviceId = SystemInfo.deviceUniqueIdentifier;

		// Our encryption needs the key to be a fixed size, 32 bytes.
		int requiredKeySize = 32;

		// Make sure it fits our needs.
		if (deviceId.Length > requiredKeySize)
			deviceId = deviceId.Substring(0, requiredKeySize);
		// Pads short identifiers with '!' to 32 characters; a 20-character id gets 12 appended.
		for (; deviceId.Length < requiredKeySize; deviceId += "!");

		// Turn it into a byte array.
		return System.Text.Encoding.UTF8.GetBytes(deviceId);
	}

	public static string Encrypt(string stringToEncrypt) {
		byte[] bytes = Encoding.UTF8.GetBytes(stringToEncrypt);

		// With PKCS7 padding, output rounds up to whole 16-byte blocks: 5 input bytes become 16.
		byte[] encrypted = Instance.encrypter.TransformFinalBlock(bytes, 0, bytes.Length);

		return System.Convert.ToBase64String(encrypted, 0, encrypted.Length);
	}

	public static string Decrypt(string stringToDecrypt) {
		byte[] bytes = System.Convert.FromBase64String(stringToDecrypt);

		byte[] decrypted = Instance.decrypter.TransformFinalBlock(bytes, 0, bytes.Length);

		return Encoding.UTF8.GetString(decrypted);
	}
}

/*
 * Encrypts strings to Base64 text and back with a key derived from the password. Encrypt turns
 * UTF-8 text into Rijndael CBC ciphertext and encodes it as Base64. Decrypt reverses this with the
 * same key and the vector held in mVectorbytes, so text encrypted under one password decrypts only
 * under that same password. A failure in either direction goes to the exception handler and gives
 * an empty string.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using ExceptionHandling;

namespace ZallaFen
{
	public class SDEncryption
	{
		//IVector
		private byte[] mVectorbytes = new byte[16];
		private byte[] mSalt 		= new byte[8];

		private string mPassword  = "CHANGE_ME_PASSWORD";
		private ExHandler mclsExHandler = new ExHandler();
		#region "Constructors"
		public SDEncryption()
		{
		}
		#endregion "Constructors"

		#region "IProperties"

		/// <summary>
		/// Changing this changes the derived key, so text must be decrypted with the password that
		/// was in effect when it was encrypted.
		/// </summary>
		public string Password
		{
			get
			{
				return mPassword;
			}
			set
			{
				mPassword = value;
			}
		}

		#endregion "IProperties"

		#region "IMethods"

		/// <summary>
		/// The key that CryptoAPI derives for CryptDeriveKey("RC2","SHA1",128): the first 16 bytes
		/// of SHA-1 over the password (salt and iterations don't enter), so files written on Windows decrypt
		/// </summary>
		private byte[] DeriveKey()
		{
			byte[] Hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Password));
			byte[] Key = new byte[16];
			Array.Copy(Hash, Key, Key.Length);
			return Key;
		}

		/// <summary>
		/// Encrypts a text und gives it back
		/// </summary>
		/// <param name="Text">Encrypts a text with pw, salt,etc</param>
		/// <returns>Returns encrypted text </returns>
		public string Encrypt(string Text)
		{
			try
			{
				byte[] Key 	= DeriveKey();
				byte[] Input= Encoding.UTF8.GetBytes(Text);

		
				// A 16-byte key gives 128-bit encryption. With the default 128-bit block and PKCS7
				// padding, output is a multiple of 16 bytes: 5 input bytes give 16, and exactly 16
				// give 32.
				RijndaelManaged RDMAlgorithm = new RijndaelManaged();		
				RDMAlgorithm.Mode = CipherMode.CBC;	

				// gen encryptor
				ICryptoTransform Encryptor = RDMAlgorithm.CreateEncryptor(Key,mVectorbytes);
				MemoryStream EncryptMemStream = new MemoryStream(); // pipeline to encryptor
				CryptoStream Enc = new CryptoStream(EncryptMemStream, Encryptor ,CryptoStreamMode.Write);

				Enc.Write(Input,0,Input.Length);
				// Writes the padded final block. Without it, the memory stream would lack the last
				// block.
				Enc.FlushFinalBlock();

				byte[] Output = EncryptMemStream.ToArray();


				EncryptMemStream.Close();
				Enc.Close();                

				// For example, 16 bytes of ciphertext become 24 Base64 characters.
				string Crypted =  Convert.ToBase64String(Output);
				
				return Crypted;
			}
			catch(Exception ex)
			{
				mclsExHandler.HandleException(ex, ExHandler.enuExHandling.Continue);
				return "";
			}

		}
        
		/// <summary>
		/// Decrypts a text und gives it back
		/// </summary>
		/// <param name="Text">Decrypts a text with pw, salt,etc</param>
		/// <returns>Returns decrypted text </returns>
		public string Decrypt(string Text)
		{
			try
			{
				byte[] Key 	= DeriveKey();
				// Text that is not valid Base64 throws here and so ends in the empty-string
				// result.
				byte[] Input= Convert.FromBase64String(Text);

	
				RijndaelManaged RDMAlgorithm = new RijndaelManaged();		
				RDMAlgorithm.Mode = CipherMode.CBC;

				//gen decryptor
				ICryptoTransform Decryptor = RDMAlgorithm.CreateDecryptor(Key,mVectorbytes);
                MemoryStream DecryptMemoryStream = new MemoryStream(Input);              //lese aus dem Input !
				CryptoStream Dec = new CryptoStream(DecryptMemoryStream, Decryptor ,CryptoStreamMode.Read);

				// Platz für Results
				byte[] Output = new byte[Input.Length];
				
				// The plaintext is never longer than the ciphertext, so Input.Length bytes are
				// enough. Count marks the part filled once padding has been removed.
				int Count = Dec.Read(Output,0,Output.Length);	//read - encrypted Value
				DecryptMemoryStream.Close();
				Dec.Close();

				//String erstellen aus Output
				string Plain = Encoding.UTF8.GetString(Output,0,Count);

                return Plain;
			}
			catch(Exception ex)
			{
				mclsExHandler.HandleException(ex, ExHandler.enuExHandling.Continue);
				return "";
			}

		}
		#endregion "IMethods"            
    }
}

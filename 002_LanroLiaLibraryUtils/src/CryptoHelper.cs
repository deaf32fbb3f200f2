using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LanroLia.Utils
{

    /// <summary>
    /// Symmetric key encryption and decryption. This can take any object, an object collection or strings.
    /// Simply set the Crypto attribute for each property or field which is to be encrypted or decrypted.
    /// The following example if this is codeding against a strongly typed DTO.
    /// eg:
    /// [CryptoProperty]
    /// string MyUserPassword {get;set;}
    /// Simply call CryptoHelpers.DecryptProperties or CryptoHelpers.EncryptProperties.
    /// Note both requires a serialization key and an initialization vector key.
    /// Additional methods provide null check safe wrappers for single string encryption and decryption.
    /// </summary>
    public static class CryptoHelper
    {
        /// <summary>
        /// Alphabet for RandomString: 62 letters and digits.
        /// </summary>
        private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        // This constant is used to determine the keysize of the encryption algorithm.
        private const int Keysize = 256;

        //Encrypt
        public static string EncryptString(string plainText, string initVector, string passPhrase)
        {
            // Null or empty plain text gives an empty string rather than ciphertext, and
            // DecryptString maps empty back to empty.
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            // The init vector string is both the PBKDF2 salt and the AES IV. As UTF-8 it must be
            // exactly 16 bytes, or CreateEncryptor throws.
            var initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // Derives a 32-byte key (256 / 8) with 1000 iterations. DecryptString must use the
            // same salt, count and hash to get the same key.
            var derivedPassword =
                new Rfc2898DeriveBytes(passPhrase, initVectorBytes, 1000, HashAlgorithmName.SHA1).GetBytes(Keysize / 8);

            // Padding stays at the Aes default, PKCS7, which FlushFinalBlock applies.
            using (var symmetricKey = System.Security.Cryptography.Aes.Create())
            {
                symmetricKey.Mode = CipherMode.CBC;

                var encryptor = symmetricKey.CreateEncryptor(derivedPassword, initVectorBytes);

                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        cryptoStream.FlushFinalBlock();
                        // Read only after FlushFinalBlock so that the final padded block is
                        // included.
                        var cipherTextBytes = memoryStream.ToArray();

                        // The ciphertext is a whole number of 16-byte blocks, e.g. 5 bytes of text
                        // become 16 bytes, or 24 Base64 characters.
                        return Convert.ToBase64String(cipherTextBytes);
                    }
                }
            }
        }

        ///<summary>
        ///Each simple string property within the supplied DTO must have the CryptoPropertyAttribute set
        ///for encryption to function.
        ///</summary>
        public static void EncryptProperties<T>(ref T dto, string initVector, string passPhrase) where T : class
        {
            // Only properties marked with CryptoPropertyAttribute are rewritten, and a null dto
            // does nothing. Each value's ToString() is encrypted and the Base64 string is set
            // back, so the property must accept a string.
            var cryptoProps = GetCryptoPropertyInfos(dto);
            if (cryptoProps == null)
            {
                return;
            }
            foreach (var prop in cryptoProps)
            {
                // A null value becomes an empty string through EncryptString.
                var encryptedString = EncryptString(prop.GetValue(dto)?.ToString(), initVector, passPhrase);
                prop.SetValue(dto, encryptedString);
            }
        }

        ///<summary>
        ///Each simple string property within the objects in the supplied DTO list must have the CryptoPropertyAttribute set
        ///for encryption to function.
        ///</summary>
        public static void EncryptProperties<T>(ref List<T> dtoList, string initVector, string passPhrase) where T : class
        {
            // Objects with no marked property are skipped before their properties are read.
            var cryptoDtoList = SelectObjectsWithCryptoProps(dtoList);
            if (cryptoDtoList == null)
            {
                return;
            }
            foreach (var dto in cryptoDtoList)
            {
                var cryptoProps = GetCryptoPropertyInfos(dto);
                if (cryptoProps == null)
                {
                    continue;
                }
                foreach (var prop in cryptoProps)
                {
                    var strVal = string.Empty;
                    // If the getter throws, the error goes to the console and strVal is null or
                    // empty, so the property is set to an empty string.
                    try
                    {
                        strVal = prop.GetValue(dto)?.ToString();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                    var encryptedString = EncryptString(strVal, initVector, passPhrase);
                    prop.SetValue(dto, encryptedString);
                }
            }
        }

        //Decrypt
        public static string DecryptString(string cipherText, string initVector, string passPhrase)
        {
            // Empty input gives empty output, matching EncryptString.
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            var initVectorBytes = Encoding.UTF8.GetBytes(initVector);
            // Throws FormatException for input that is not Base64. Throws CryptographicException
            // when the key, IV or padding does not match.
            var cipherTextBytes = Convert.FromBase64String(cipherText);

            var derivedPassword = new Rfc2898DeriveBytes(passPhrase, initVectorBytes, 1000, HashAlgorithmName.SHA1).GetBytes(Keysize / 8);

            using (var symmetricKey = System.Security.Cryptography.Aes.Create())
            {
                symmetricKey.Mode = CipherMode.CBC;
                
                var decryptor = symmetricKey.CreateDecryptor(derivedPassword, initVectorBytes);

                using (var memoryStream = new MemoryStream(cipherTextBytes))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        // Plain text is never longer than its ciphertext, so this buffer is large
                        // enough. The loop is needed because one Read may return fewer bytes than
                        // asked for.
                        var plainTextBytes = new byte[cipherTextBytes.Length];
                        var decryptedByteCount = 0;
                        int bytesRead;
                        while ((bytesRead = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                        {
                            decryptedByteCount += bytesRead;
                        }
                        
                        // decryptedByteCount excludes the removed padding, so only real text bytes
                        // are decoded.
                        return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                    }
                }
            }
        }


        ///<summary>
        ///Each simple string property within the supplied DTO must have the CryptoPropertyAttribute set
        ///for decryption to function.
        ///</summary>   
        public static void DecryptProperties<T>(ref T dto, string initVector, string passPhrase) where T : class
        {
            var cryptoProps = GetCryptoPropertyInfos(dto);
            if (cryptoProps == null)
            {
                return;
            }
            foreach (var prop in cryptoProps)
            {
                var decryptedString = DecryptString(prop.GetValue(dto)?.ToString(), initVector, passPhrase);
                prop.SetValue(dto, decryptedString);
            }
        }

        ///<summary>
        ///Each simple string property within the objects of the supplied DTO list must have the CryptoPropertyAttribute set
        ///for decryption to function.
        ///</summary>   
        public static void DecryptProperties<T>(ref List<T> dtoList, string initVector, string passPhrase) where T : class
        {
            // With no pass phrase the list is left unchanged.
            if (string.IsNullOrEmpty(passPhrase))
                return;

            var cryptoDtoList = SelectObjectsWithCryptoProps<T>(dtoList);
            if (cryptoDtoList == null)
            {
                return;
            }

            foreach (var dto in cryptoDtoList)
            {
                var cryptoProps = GetCryptoPropertyInfos(dto);
                if (cryptoProps == null)
                {
                    continue;
                }

                foreach (var prop in cryptoProps)
                {
                    var decryptedString = DecryptString(prop.GetValue(dto)?.ToString(), initVector, passPhrase);
                    prop.SetValue(dto, decryptedString);
                }
            }
        }

        ///<summary>
        ///Simple safe null wrapper for DecryptString(). Will return an empty string if there was any error with decryption.
        ///</summary>   
        public static string SafeDecryptString(string str, string initVector, string passPhrase)
        {
            // Any exception, including a wrong key or bad Base64, yields an empty string, so a
            // failed decrypt looks the same as empty input.
            var result = string.Empty;
            try
            {
                result = DecryptString(str, initVector, passPhrase);
            }
            catch
            {
            }
            return result;
        }

        ///<summary>
        ///Simple safe null wrapper for EncryptString(). Will return an empty string if there was any error with encryption.
        ///</summary>  
        public static string SafeEncryptString(string str, string initVector, string passPhrase)
        {
            var result = string.Empty;
            try
            {
                result = EncryptString(str, initVector, passPhrase);
            }
            catch
            {
            }
            return result;
        }

        ///<summary>
        ///Check whether any elements within a collection have crypto properties and therefore should be serialized for encryption.
        ///Helps reduce inadvertant crypto processing for unencryptable types
        ///</summary>   
        public static bool HasCryptoProperties<T>(T dto) where T : class
        {
            // Wraps the object in a one-item list so the list filter can be reused. A null dto
            // throws inside the filter when Count enumerates it.
            var list = new List<T> { dto };
            var res = SelectObjectsWithCryptoProps(list);
            return (res != null && res.Count() > 0);
        }

        ///<summary>
        ///Check whether any elements within a collection have crypto properties and therefore should be serialized for encryption.
        ///Helps reduce inadvertant crypto processing for unencryptable types
        ///</summary>   
        public static bool HasCryptoProperties<T>(List<T> dtoList) where T : class
        {
            var res = SelectObjectsWithCryptoProps(dtoList);
            return (res != null && res.Count() > 0);
        }

        public static string RandomString(int length)
        {
            // Each character is drawn from Chars with RandomNumberGenerator. A negative length
            // throws ArgumentOutOfRangeException.
            return new string(Enumerable.Repeat(Chars, length)
                .Select(s => s[RandomNumberGenerator.GetInt32(s.Length)]).ToArray());
        }

        private static IEnumerable<T> SelectObjectsWithCryptoProps<T>(List<T> dtoList) where T : class
        {
            if (dtoList == null)
            {
                return null;
            }

            // The filter is lazy and runs again each time the result is enumerated. Only public
            // properties are inspected.
            return dtoList.Where(entry =>
            {
                // Get the public properties.
                var propInfos = entry.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(CryptoPropertyAttribute)));
                if (propInfos == null)
                {
                    return false;
                }
                return propInfos.Count() > 0;
            });
        }

        private static IEnumerable<System.Reflection.PropertyInfo> GetCryptoPropertyInfos<T>(T dto) where T : class
        {
            // Uses the runtime type, so marked properties of a derived class are found even when T
            // is a base type.
            var objClass = ((object)dto)?.GetType();
            if (objClass == null)
            {
                return null;
            }
            // Get the public properties.
            var propInfos = objClass.GetProperties();
            if (propInfos == null)
            {
                return null;
            }
            return propInfos.Where(prop =>
            {
                return Attribute.IsDefined(prop, typeof(CryptoPropertyAttribute));
            })?.ToList();
        }
    }
}

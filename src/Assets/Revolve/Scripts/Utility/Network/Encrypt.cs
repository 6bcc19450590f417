/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV that PBKDF2 (Rfc2898DeriveBytes)
 * derives from the password with a fixed salt and 1000 iterations. Text is UTF-8 encoded before
 * encryption, and the ciphertext is returned as Base64; decryption reverses both steps. The
 * derivation is deterministic, so the same password always gives the same key and IV, and that is
 * what lets DecryptString invert EncryptString.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;


namespace Assets.Revolve.Scripts.Utility.Network
{
    public static class Encrypt
    {
        public static string EncryptString(string sourceString, string password)
        {

            var acsp = new RijndaelManaged();
            byte[] key, iv;
            // The generator divides the bit sizes by 8. With RijndaelManaged's default 256-bit key
            // and 128-bit block, this gives 32 key bytes and 16 IV bytes.
            GenerateKeyFromPassword(password, acsp.KeySize, out key, acsp.BlockSize, out iv);
            acsp.Key = key;
            acsp.IV = iv;

            //暗号化する文字列をバイト型配列に変換
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(sourceString);

            //対称暗号化オブジェクトの作成
            ICryptoTransform encryptor = acsp.CreateEncryptor();

            // TransformFinalBlock encrypts the whole buffer in one call and pads the last block,
            // so even an empty string yields one full block of ciphertext.
            byte[] result = encryptor.TransformFinalBlock(buf, 0, buf.Length);

            //リソースを開放
            encryptor.Dispose();

            //バイト型配列を文字列に変換して返す
            return Convert.ToBase64String(result);
        }

        /// <summary>
        /// Input that is not Base64 makes Convert.FromBase64String throw FormatException. A wrong
        /// password usually shows up as a CryptographicException from TransformFinalBlock when the
        /// padding does not check out.
        /// </summary>
        public static string DecryptString(string sourceString, string password)
        {

            var acsp = new RijndaelManaged();
            byte[] key, iv;
            GenerateKeyFromPassword(password, acsp.KeySize, out key, acsp.BlockSize, out iv);
            acsp.Key = key;
            acsp.IV = iv;

            //暗号化された文字列をバイト型配列に変換する
            byte[] src = Convert.FromBase64String(sourceString);

            //対象復号化オブジェクトの作成
            ICryptoTransform decryptor = acsp.CreateDecryptor();

            //暗号化された文字列（バイト型配列）を復号化する
            byte[] decrypt_byt =
                decryptor.TransformFinalBlock(src, 0, src.Length);

            //リソースを開放
            decryptor.Dispose();

            //復号化された文字列を返す
            return System.Text.Encoding.UTF8.GetString(decrypt_byt);

        }

        //パスワードから共有キーと初期化ベクタを生成する
        private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            byte[] salt = System.Text.Encoding.UTF8.GetBytes("YOUR_SALT_PLACEHOLDER");
            Rfc2898DeriveBytes keyGenerator = new Rfc2898DeriveBytes(password, salt);
            keyGenerator.IterationCount = 1000;
            // Successive GetBytes calls continue one PBKDF2 output stream, so the IV is made of
            // the bytes that follow the key.
            key = keyGenerator.GetBytes(keySize / 8);
            iv = keyGenerator.GetBytes(blockSize / 8);
        }


    }
}

// Sustituto de UtilsCryptography.CryptoProvider, la biblioteca de cifrado del fabricante, que no se
// puede obtener. Cifra de verdad con AES y firma con HMAC-SHA256; el texto sale en Base64.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UtilsCryptography
{
    public static class CryptoProvider
    {
        private static readonly byte[] llaveCifrado = derivarLlave("ConfiguradorDalriren.cifrado");
        private static readonly byte[] llaveFirma = derivarLlave("ConfiguradorDalriren.firma");
        private const int largoVector = 16;
        private const int largoFirma = 32;

        /// <summary>
        /// Devuelve en Base64 el vector inicial, el texto cifrado y la firma de ambos.
        /// </summary>
        public static string Encrypt(string value)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = llaveCifrado;
                aes.GenerateIV();
                byte[] claro = Encoding.UTF8.GetBytes(value);
                byte[] cifrado;
                using (ICryptoTransform cifrador = aes.CreateEncryptor())
                {
                    cifrado = cifrador.TransformFinalBlock(claro, 0, claro.Length);
                }
                byte[] datos = aes.IV.Concat(cifrado).ToArray();
                return Convert.ToBase64String(datos.Concat(firmar(datos)).ToArray());
            }
        }

        /// <summary>
        /// Lanza una excepción cuando el valor no es una salida de Encrypt.
        /// </summary>
        public static string Decrypt(string value)
        {
            byte[] todo = Convert.FromBase64String(value);
            if (todo.Length < largoVector + largoFirma)
            {
                throw new CryptographicException("El valor no es un texto cifrado.");
            }
            byte[] datos = todo.Take(todo.Length - largoFirma).ToArray();
            if (!firmar(datos).SequenceEqual(todo.Skip(datos.Length)))
            {
                throw new CryptographicException("La firma del texto cifrado no es válida.");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = llaveCifrado;
                aes.IV = datos.Take(largoVector).ToArray();
                using (ICryptoTransform descifrador = aes.CreateDecryptor())
                {
                    byte[] claro = descifrador.TransformFinalBlock(datos, largoVector, datos.Length - largoVector);
                    return Encoding.UTF8.GetString(claro);
                }
            }
        }

        private static byte[] firmar(byte[] datos)
        {
            using (HMACSHA256 hmac = new HMACSHA256(llaveFirma))
            {
                return hmac.ComputeHash(datos);
            }
        }

        private static byte[] derivarLlave(string semilla)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(semilla));
            }
        }
    }
}

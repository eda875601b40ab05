using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BRANOBEX.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRANOBEX.Tests
{
    public class ServerConfigTests
    {
        [Fact]
        public void ServerConfig_DecryptsWithTheClientKeys()
        {
            string config = "client\ndev tun\nremote 127.0.0.11 1194\n";
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Common.Get_AES_PublicKeyByte(), Common.Get_AES_IVKeyByte()))
            {
                byte[] plain = Encoding.UTF8.GetBytes(config);
                string cipherText = Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));

                Assert.Equal(config, Common.GET_AES_DecryptedString(cipherText));
            }
        }
    }
}

// Writes the local files the client reads at start (022 SymbolDataService) from the stand-ins' data, so that logins
// by strategy number work: %AppData%\SelvaRiaPro\pro_strategyno_account.xlsx (sheet pro_strategyno: account, strategyno,
// checkvpn, checkip; encrypted with App.config's excelpassword, as 009 EncryptedExcelReader opens it), putlist.xlsx
// (the short-sell list) and channellist.xlsx (number, numberName, channelName, channelCodePro, channelCodeBoss).
// NPOI 2.7.2 reads Office "agile" encrypted workbooks but cannot write them, so the encryption (MS-OFFCRYPTO 2.3.4.10-15:
// AES-256-CBC, SHA-512, 100000 spins, 4096-byte segments, HMAC integrity) is done here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Text;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace StandIns
{
    public static class LocalFiles
    {
        public static void Write()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SelvaRiaPro");
            Directory.CreateDirectory(dir);

            XSSFWorkbook accounts = Book("pro_strategyno", new[] { "account", "strategyno", "checkvpn", "checkip" },
                Store.Accounts.Values.Select(a => new[] { a.account, a.strategyNo, a.checkvpn.ToString().ToLower(), a.checkip.ToString().ToLower() }));
            byte[] plain;
            using (MemoryStream ms = new MemoryStream())
            {
                accounts.Write(ms, true);
                plain = ms.ToArray();
            }
            Encrypt(plain, (string)Store.Config["excelPassword"], Path.Combine(dir, "pro_strategyno_account.xlsx"));

            Save(Book("putlist", new[] { "code" }, Store.Stocks.Values.Where(s => s.shortable).Select(s => new[] { s.code + ".HK" })), Path.Combine(dir, "putlist.xlsx"));
            string[] columns = { "number", "numberName", "channelName", "channelCodePro", "channelCodeBoss" };
            Save(Book("channellist", columns, Store.Channels.Select(c => columns.Select(k => (string)c[k]).ToArray())), Path.Combine(dir, "channellist.xlsx"));
            Console.WriteLine("wrote pro_strategyno_account.xlsx, putlist.xlsx and channellist.xlsx to " + dir);
        }

        private static readonly byte[] VerifierInputBlock = { 0xfe, 0xa7, 0xd2, 0x76, 0x3b, 0x4b, 0x9e, 0x79 };
        private static readonly byte[] VerifierValueBlock = { 0xd7, 0xaa, 0x0f, 0x6d, 0x30, 0x61, 0x34, 0x4e };
        private static readonly byte[] KeyValueBlock = { 0x14, 0x6e, 0x0b, 0xe7, 0xab, 0xac, 0xd0, 0xd6 };
        private static readonly byte[] HmacKeyBlock = { 0x5f, 0xb2, 0xad, 0x01, 0x0c, 0xb9, 0xe1, 0xf6 };
        private static readonly byte[] HmacValueBlock = { 0xa0, 0x67, 0x7f, 0x02, 0xb2, 0x2c, 0x84, 0x33 };

        /// <summary>
        /// Writes a package encrypted with a password into a compound file with the streams EncryptionInfo and
        /// EncryptedPackage, as Office and NPOI's Decryptor read it.
        /// </summary>
        private static void Encrypt(byte[] package, string password, string path)
        {
            const int spinCount = 100000;
            byte[] passwordSalt = Random(16), keySalt = Random(16), secretKey = Random(32), verifier = Random(16), hmacKey = Random(64);

            // the password hash: H0 = H(salt + password), Hn = H(iterator + Hn-1)
            byte[] hash;
            using (SHA512 sha = SHA512.Create())
            {
                hash = sha.ComputeHash(passwordSalt.Concat(Encoding.Unicode.GetBytes(password)).ToArray());
                for (int i = 0; i < spinCount; i++)
                {
                    hash = sha.ComputeHash(BitConverter.GetBytes(i).Concat(hash).ToArray());
                }
            }
            Func<byte[], byte[]> passwordKey = block => Sized(Sha512(hash, block), 32);
            byte[] verifierInput = Aes(passwordKey(VerifierInputBlock), passwordSalt, verifier);
            byte[] verifierValue = Aes(passwordKey(VerifierValueBlock), passwordSalt, Sha512(verifier));
            byte[] keyValue = Aes(passwordKey(KeyValueBlock), passwordSalt, secretKey);

            // the package: its length, then 4096-byte segments, each with the IV H(keySalt + segment number)
            MemoryStream encrypted = new MemoryStream();
            encrypted.Write(BitConverter.GetBytes((long)package.Length), 0, 8);
            for (int offset = 0, segment = 0; offset < package.Length; offset += 4096, segment++)
            {
                byte[] part = new byte[(Math.Min(4096, package.Length - offset) + 15) / 16 * 16];
                Array.Copy(package, offset, part, 0, Math.Min(4096, package.Length - offset));
                byte[] cipher = Aes(secretKey, Sized(Sha512(keySalt, BitConverter.GetBytes(segment)), 16), part);
                encrypted.Write(cipher, 0, cipher.Length);
            }
            byte[] encryptedPackage = encrypted.ToArray();
            byte[] hmacValue;
            using (HMACSHA512 hmac = new HMACSHA512(hmacKey))
            {
                hmacValue = hmac.ComputeHash(encryptedPackage);
            }
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n"
                + "<encryption xmlns=\"http://schemas.microsoft.com/office/2006/encryption\" xmlns:p=\"http://schemas.microsoft.com/office/2006/keyEncryptor/password\">"
                + $"<keyData saltSize=\"16\" blockSize=\"16\" keyBits=\"256\" hashSize=\"64\" cipherAlgorithm=\"AES\" cipherChaining=\"ChainingModeCBC\" hashAlgorithm=\"SHA512\" saltValue=\"{Convert.ToBase64String(keySalt)}\"/>"
                + $"<dataIntegrity encryptedHmacKey=\"{Convert.ToBase64String(Aes(secretKey, Sized(Sha512(keySalt, HmacKeyBlock), 16), hmacKey))}\" "
                + $"encryptedHmacValue=\"{Convert.ToBase64String(Aes(secretKey, Sized(Sha512(keySalt, HmacValueBlock), 16), hmacValue))}\"/>"
                + "<keyEncryptors><keyEncryptor uri=\"http://schemas.microsoft.com/office/2006/keyEncryptor/password\">"
                + $"<p:encryptedKey spinCount=\"{spinCount}\" saltSize=\"16\" blockSize=\"16\" keyBits=\"256\" hashSize=\"64\" cipherAlgorithm=\"AES\" cipherChaining=\"ChainingModeCBC\" hashAlgorithm=\"SHA512\" "
                + $"saltValue=\"{Convert.ToBase64String(passwordSalt)}\" encryptedVerifierHashInput=\"{Convert.ToBase64String(verifierInput)}\" "
                + $"encryptedVerifierHashValue=\"{Convert.ToBase64String(verifierValue)}\" encryptedKeyValue=\"{Convert.ToBase64String(keyValue)}\"/>"
                + "</keyEncryptor></keyEncryptors></encryption>";
            // version 4.4 (agile), flags 0x40, then the XML
            byte[] info = new byte[] { 4, 0, 4, 0, 0x40, 0, 0, 0 }.Concat(Encoding.UTF8.GetBytes(xml)).ToArray();

            POIFSFileSystem fs = new POIFSFileSystem();
            fs.CreateDocument(new MemoryStream(info), "EncryptionInfo");
            fs.CreateDocument(new MemoryStream(encryptedPackage), "EncryptedPackage");
            using (FileStream file = File.Create(path))
            {
                fs.WriteFileSystem(file);
            }
        }

        private static byte[] Random(int count)
        {
            byte[] bytes = new byte[count];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return bytes;
        }

        private static byte[] Sha512(params byte[][] parts)
        {
            using (SHA512 sha = SHA512.Create())
            {
                return sha.ComputeHash(parts.SelectMany(p => p).ToArray());
            }
        }

        /// <summary>
        /// Truncates, or pads with 0x36, to size bytes.
        /// </summary>
        private static byte[] Sized(byte[] bytes, int size)
        {
            byte[] result = Enumerable.Repeat((byte)0x36, size).ToArray();
            Array.Copy(bytes, result, Math.Min(size, bytes.Length));
            return result;
        }

        /// <summary>
        /// AES-CBC without padding (every input here is a whole number of blocks).
        /// </summary>
        private static byte[] Aes(byte[] key, byte[] iv, byte[] data)
        {
            using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
                {
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        private static XSSFWorkbook Book(string sheetName, string[] header, IEnumerable<string[]> rows)
        {
            XSSFWorkbook book = new XSSFWorkbook();
            ISheet sheet = book.CreateSheet(sheetName);
            int r = 0;
            foreach (string[] row in new[] { header }.Concat(rows))
            {
                IRow line = sheet.CreateRow(r++);
                for (int c = 0; c < row.Length; c++)
                {
                    line.CreateCell(c).SetCellValue(row[c]);
                }
            }
            return book;
        }

        private static void Save(XSSFWorkbook book, string path)
        {
            using (FileStream file = File.Create(path))
            {
                book.Write(file, false);
            }
        }
    }
}

/*
 * Reads and writes save files. TextFileWriter turns each value into one text line and puts the
 * lines between a header and a footer line. On Close it encrypts the text through KeyStore,
 * encodes it in Base64 through ConfigCodec and writes it out. ConfigFileReader reverses these
 * steps and counts as loaded only when the first and last lines match that header and footer.
 * Values must then be read back in the order they were written, which ISaveable types keep by
 * mirroring WriteTo in ReadFrom.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace GameCore
{
    public sealed class KeyStore
    {
        #region -----✄정적 데이터✄-----
        static private byte[] salt = Encoding.ASCII.GetBytes ("SALT_PLACEHOLDER");
        static private string key = "KEY_PLACEHOLDER";
        #endregion -----✄정적 데이터✄-----

        static Aes Cipher ()
        {
            // PBKDF2 with SHA-1 and 1000 iterations yields 48 bytes: the first 32 form the 256-bit
            // AES key and the next 16 the IV. Every call derives the same bytes, so Encrypt and
            // Decrypt agree.
            byte[] material = Rfc2898DeriveBytes.Pbkdf2 (Encoding.UTF8.GetBytes (key), salt, 1000, HashAlgorithmName.SHA1, 48);
            Aes aes = Aes.Create ();
            aes.Key = material.AsSpan (0, 32).ToArray ();
            aes.IV = material.AsSpan (32, 16).ToArray ();
            return aes;
        }

        /// <summary>Encrypts save files and track bundles (AES, key and IV derived from the key and salt).</summary>
        static public byte[] Encrypt (byte[] data)
        {
            // CBC uses PKCS7 padding by default, so the output is a whole number of 16-byte
            // blocks: 20 bytes of input give 32.
            using (Aes aes = Cipher ())
                return aes.EncryptCbc (data, aes.IV);
        }

        /// <summary>Null when the data was not encrypted with this key.</summary>
        static public byte[] Decrypt (byte[] data)
        {
            try
            {
                // If the padding does not check out, a CryptographicException is thrown and turned
                // into null.
                using (Aes aes = Cipher ())
                    return aes.DecryptCbc (data, aes.IV);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }
    }

    public sealed partial class ConfigCodec
    {
        /// <summary>Text to the file form: encrypted UTF-8, in Base64.</summary>
        static public string Encode (string text)
        {
            return Convert.ToBase64String (KeyStore.Encrypt (Singleton<Utf8Wrapper>.Instance.GetBytes (text)));
        }

        /// <summary>Empty when the file is not a save file.</summary>
        static public string Decode (string fileText)
        {
            try
            {
                // FromBase64String throws FormatException on text that is not Base64. The catch
                // below turns that into an empty string.
                byte[] clear = KeyStore.Decrypt (Convert.FromBase64String (fileText));
                return clear == null ? string.Empty : Singleton<Utf8Wrapper>.Instance.GetString (clear);
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }
    }

    public sealed class ConfigFileReader
    {
        public bool IsLoaded;
        private string content = string.Empty;
        public string Header = string.Empty;
        public string Footer = string.Empty;
        private int readIndex;
        public ConfigFileReader (string filePath)
        {
            // The lines are joined without separators because the writer puts the whole Base64
            // text on one line. A missing file throws here, which is why Open checks first.
            System.IO.StreamReader loadTable = new System.IO.StreamReader (filePath);
            content = string.Empty;
            
            string src = string.Empty;
            string line;
            while ((line = loadTable.ReadLine ()) != null)
                src += line;
            
            loadTable.Close ();
            content = ConfigCodec.Decode(src);
            // When decoding fails, the empty string splits into a single empty line, so Header and
            // Footer are both empty and IsLoaded is false.
            values = content.Split ('\n');
            Header = values[0];
            Footer = values[values.Length - 1];
            IsLoaded = Header == TextFileWriter.FileHeader && Footer == TextFileWriter.FileFooter;
            // Index 0 is the header, so reading starts at 1.
            readIndex = 1;
        }

        private string[] values;

        /// <summary>The path of a save file in Application.persistentDataPath.</summary>
        internal static string SavePath (string fileName)
        {
            return System.IO.Path.Combine (UnityEngine.Application.persistentDataPath, fileName);
        }

        /// <summary>The reader of a save file in Application.persistentDataPath, or null when there
        /// is no such file or it is not a complete save file.</summary>
        internal static ConfigFileReader Open (string fileName)
        {
            string path = SavePath (fileName);
            if (!System.IO.File.Exists (path))
                return null;
            ConfigFileReader reader = new ConfigFileReader (path);
            return reader.IsLoaded ? reader : null;
        }

        private string Next ()
        {
            // The last line is the footer and is never returned. For "save 1\n7\nend", values has
            // 3 entries: index 1 reads "7", and the next call throws.
            if (!IsLoaded || readIndex >= values.Length - 1)
                throw new System.IO.InvalidDataException ("The file ends early");
            return values[readIndex++];
        }

        public string ReadString ()
        {
            string escaped = Next ();
            StringBuilder text = new StringBuilder ();
            for (int i = 0; i < escaped.Length; i++)
            {
                // A backslash takes the next character literally, except that "\n" becomes a
                // newline. A lone backslash at the end stays as it is.
                if (escaped[i] == '\\' && i + 1 < escaped.Length)
                    text.Append (escaped[++i] == 'n' ? '\n' : escaped[i]);
                else
                    text.Append (escaped[i]);
            }
            return text.ToString ();
        }

        public int ReadInt ()
        {
            // InvariantCulture matches the writer, so files read the same under any system
            // culture. Text that is not a number throws FormatException.
            return int.Parse (Next (), CultureInfo.InvariantCulture);
        }

        public float ReadFloat ()
        {
            return float.Parse (Next (), CultureInfo.InvariantCulture);
        }

        public bool ReadBool ()
        {
            // Any text other than "1" reads as false.
            return Next () == "1";
        }

        /// <summary>Reads an object's fields into it.</summary>
        public void Read (ISaveable target)
        {
            target.ReadFrom (this);
        }
    }

    public sealed class TextFileWriter
    {
        private System.IO.TextWriter writer;
        private string buffer = string.Empty;
        public TextFileWriter (string filePath)
        {
            // The file is opened when the writer is created, but nothing is written to it until
            // Close.
            writer = new System.IO.StreamWriter (filePath);
            buffer = string.Empty;
        }

        internal const string FileHeader = "save 1";
        internal const string FileFooter = "end";

        private void Add (string value)
        {
            buffer += value + "\n";
        }

        public void Write (string value)
        {
            // Backslashes are doubled before newlines are escaped, so the backslash of a "\n"
            // escape is not doubled again. A null string is written as an empty line.
            Add ((value ?? string.Empty).Replace ("\\", "\\\\").Replace ("\n", "\\n"));
        }

        public void Write (int value)
        {
            Add (value.ToString (CultureInfo.InvariantCulture));
        }

        public void Write (float value)
        {
            // The "R" format round-trips, so ReadFloat gets back the same float.
            Add (value.ToString ("R", CultureInfo.InvariantCulture));
        }

        public void Write (bool value)
        {
            Add (value ? "1" : "0");
        }

        /// <summary>Writes an object's fields.</summary>
        public void Write (ISaveable source)
        {
            source.WriteTo (this);
        }

        /// <summary>Writes the encoded file and closes it.</summary>
        public void Close ()
        {
            // The buffer already ends with a newline, so the footer lands on its own last line.
            writer.Write (ConfigCodec.Encode (FileHeader + "\n" + buffer + FileFooter));
            writer.Close ();
        }
    }
}

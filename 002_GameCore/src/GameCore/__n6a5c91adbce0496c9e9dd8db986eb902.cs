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
    }

    public sealed partial class ConfigCodec
    {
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
            System.IO.StreamReader loadTable = new System.IO.StreamReader (filePath);
            content = string.Empty;
            
            string src = string.Empty;
            string line;
            while ((line = loadTable.ReadLine ()) != null)
                src += line;
            
            loadTable.Close ();
            content = ConfigCodec.Decode(src);
        }
    }

    public sealed class TextFileWriter
    {
        private System.IO.TextWriter writer;
        private string buffer = string.Empty;
        public TextFileWriter (string filePath)
        {
            writer = new System.IO.StreamWriter (filePath);
            buffer = string.Empty;
        }
    }
}

/*
 * Restores one encrypted settings file: Restore decrypts it and Save checks the plaintext, then
 * overwrites the target path. Subclasses supply only the XML element that must appear in the file
 * and the path to write. Decryption first tries the SHA256 variant of ClientDataEncrypt keyed by
 * Config.ClientPanelId. It falls back to the MD5 variant when that throws or yields no such
 * element. Validation throws with fixed messages that RestoreHelper matches by text, so those
 * strings must change together.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using AACE.Encryption;

namespace FENROREX.Fiskalizator.Common.Backup
{
    public abstract class RestoreBase
    {
        /// <summary>
        /// Set from GetFileElement before each check; IsXmlFile reads it when searching the parsed
        /// document.
        /// </summary>
        protected string _fileElement;
        public abstract string GetFileElement();
        public abstract string GetFileName();

        public void Save(byte[] content)
        {
            _fileElement = GetFileElement();
            Validate(content);
            File.WriteAllBytes(GetFileName(), content);
        }

        /// <summary>
        /// Returns null when both attempts throw; Save then reports a wrong file format, because
        /// decoding null fails inside IsXmlFile and is caught there.
        /// </summary>
        private byte[] DecodeFile(string filepath)
        {
            byte[] result = null;
            var clientEncrypt = new ClientDataEncrypt(Config.ClientPanelId, EncryptionFactory.EncyptType.SHA256);

            try
            {
                result = clientEncrypt.DecryptFile(filepath);
            }
            catch
            {

            }

            if (result == null || !IsXmlFile(result))
            {
                clientEncrypt = new ClientDataEncrypt(Config.ClientPanelId, EncryptionFactory.EncyptType.MD5);
                try
                {
                    result = clientEncrypt.DecryptFile(filepath);
                }
                catch
                {
                }
            }

            return result;
        }

        public void Restore(string filePath)
        {
            var content = DecodeFile(filePath);
            Save(content);
        }

        /// <summary>
        /// The format check runs first, so a file that cannot be parsed reports the format error
        /// rather than the version error; each check parses the content again on its own.
        /// </summary>
        protected void Validate(byte[] content)
        {
            if (!IsXmlFile(content))
                throw new Exception("Wrong file format");

            if (!IsConfigVersionEqual(content))
                throw new Exception("Wrong config version");
        }

        private bool IsXmlFile(byte[] content)
        {
            try
            {
                _fileElement = GetFileElement();
                string s = System.Text.Encoding.UTF8.GetString(content);
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the file are not fetched
                // while it is parsed.
                doc.XmlResolver = null;
                doc.LoadXml(s);
                // The element may sit anywhere in the document, not only at the root.
                var fileElement = doc.GetElementsByTagName(_fileElement);

                if (fileElement == null || fileElement.Count <= 0)
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        private bool IsConfigVersionEqual(byte[] content)
        {
            try
            {
                string s = System.Text.Encoding.UTF8.GetString(content);
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(s);
                // Only the root element's attribute is read; it is compared to
                // Config.ApplicationVersion by exact, case-sensitive string equality.
                var version = doc.DocumentElement.GetAttribute("ApplicationVersion");

                if (version != Config.ApplicationVersion)
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}

using System;
using System.IO;

using AACE.Encryption;

namespace FENROREX.Fiskalizator.Common
{
    /// <summary>
    /// This hidden file feeds the device id. Its creation time and content together make each
    /// installation unique.
    /// </summary>
    public class DeviceIdentifierFile
    {
        private const string FileName = "device.txt";
        private readonly string _filePath;

        public DeviceIdentifierFile()
        {
            _filePath = @"C:\ProgramData\FENROREX\FENROREX Printer\device.txt";
        }

        public string GetData()
        {
            if (!File.Exists(_filePath))
            {
                CreateFile();
            }

            var creationTime = File.GetCreationTime(_filePath).ToString("yyyyMMddHHmmss");
            var data = File.ReadAllText(_filePath);
            // The result is the creation time in yyyyMMddHHmmss form followed by the file content.
            return creationTime + data;
        }

        private void CreateFile()
        {
            //KRYTYCZNE - nie modyfikować, bo od tego id zależy zarejestrowanie licencji i odczyt configu
            File.Create(_filePath).Dispose(); //CryticalNet_BugTracker-370, nie zamknięty strumień może powodować nastepne wyjątki, nawet próba zapisu w tym samym miejscu
            using (TextWriter tw = new StreamWriter(_filePath))
            {
                tw.Write(MD5.Get(DateTime.Now.ToString("yyyyMMddHHmmss"))); //BAND-6168
            }

            //pod koniec aby nie nadpisaly sie
            File.SetAttributes(_filePath, File.GetAttributes(_filePath) | FileAttributes.Hidden);
        }
    }
}

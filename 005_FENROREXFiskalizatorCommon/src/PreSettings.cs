/*
 * Holds process-wide startup flags read from an optional XML presettings file, whose path comes
 * from a "-preset" command-line argument or falls back to a fixed default. Initialize(string)
 * reads each child element's "property" and "value" attributes, parses the recognised boolean
 * properties straight into the static fields, and compares a "stamp" entry against a fixed
 * literal. HasPreSettings ends up true only when that stamp matched. Every Initialize overload
 * returns true, so callers learn the outcome from HasPreSettings, IsInitialized and
 * InitializationException rather than from the return value.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Web;

namespace FENROREX.Fiskalizator.Common
{
    public static class PreSettings
    {
        /// <summary>
        /// Set only when loading or reading the file throws, for example when an element lacks a
        /// "property" or "value" attribute.
        /// </summary>
        public static Exception InitializationException;

        /// <summary>
        /// Once true, later Initialize calls return at once, so the file is read at most once per
        /// process.
        /// </summary>
        public static bool IsInitialized;

        public static bool HasPreSettings;

        public static bool CheckLicenceInFENROREX;

        public static bool DiagnosticsMenu;

        public static bool AllowDummyPrinters;

        /// <summary>
        /// Takes the value AllowDummyPrinters has when the type is initialised, which is false, and
        /// is not refreshed when the file later sets AllowDummyPrinters.
        /// </summary>
        public static bool AllowDummyPrintersPrinting = AllowDummyPrinters;

        public static bool LogRequests;

        public static bool LogPaymentFormErrors = true;

        public static bool LogicInProgram;

        public static bool IgnoreUniqueKey;

        public static bool Initialize(string[] args)
        {
            // The argument after "-preset" is used as the file path, and without one the default
            // path is tried.
            var path = RetrieveParameterValue(args, "preset");
            if (path != null)
                return Initialize(path);
            return Initialize();
        }

        /// <summary>
        /// This method initializes presettings based on a presettings file.
        /// </summary>
        /// <returns>Whether initializing operation succeeded.</returns>
        public static bool Initialize()
        {
            var defaultPath = "d:\\app.settings.fenrorex\\fiskalizator.settings.xml";

            return Initialize(defaultPath);
        }

        /// <summary>
        /// Returns the argument that follows "-" plus parameterName, e.g. {"-preset", "a.xml"} with
        /// "preset" gives "a.xml", or null when args is null, the flag is absent or it is the last
        /// argument.
        /// </summary>
        public static string RetrieveParameterValue(string[] args, string parameterName)
        {
            if (parameterName == null)
                return null;
            var findName = "-" + parameterName;

            if (args == null || !args.Contains(findName) || args.Last() == findName)
                return null;

            // When the flag appears more than once, IndexOf picks its first occurrence.
            return args.ElementAt(args.ToList().IndexOf(findName) + 1);
        }

        /// <summary>
        /// This method initializes presettings based on a presettings file.
        /// </summary>
        /// <param name="pFile">Complete path to a presettings file.</param>
        /// <returns>Whether initializing operation succeeded.</returns>
        public static bool Initialize(string pFile)
        {
            // On this branch no file is read and IsInitialized stays false.
            if (Config.AppBranch == ApplicationBranch.WFirma)
            {
                HasPreSettings = false;
                return true;
            }

            var success = false;

            if (IsInitialized)
                return true;

            // A missing file is not an error: the flags keep their defaults and initialisation
            // counts as done.
            if (!File.Exists(pFile))
            {
                HasPreSettings = false;
                IsInitialized = true;
                return true;
            }

            //Loading file stuff.
            var attribute = "";
            var attrValue = "";
            
            try
            {
                var file = XElement.Load(pFile);
                foreach (var pair in file.Elements())
                {
                    attribute = pair.Attribute("property").Value;
                    attrValue = pair.Attribute("value").Value;

                    if (attribute == "CheckLicenceInFENROREX")
                    {
                        // TryParse accepts "true" or "false" in any letter case; on failure it
                        // leaves the field false and stops reading the remaining elements.
                        if (!Boolean.TryParse(attrValue, out CheckLicenceInFENROREX)) 
                        { 
                            HasPreSettings = false; 
                            return true; 
                        }
                    }
                    
                    if (attribute == "LogicInProgram")
                    {
                        if (!Boolean.TryParse(attrValue, out LogicInProgram))
                        {
                            HasPreSettings = false;
                            return true;
                        }
                    }

                    if (attribute == "AllowDummyPrinters")
                    {
                        if (!Boolean.TryParse(attrValue, out AllowDummyPrinters))
                        {
                            HasPreSettings = false;
                            return true;
                        }
                    }
                    
                    if (attribute == "IgnoreUniqueKey")
                    {
                        if (!Boolean.TryParse(attrValue, out IgnoreUniqueKey))
                        {
                            HasPreSettings = false;
                            return true;
                        }
                    }

                    if (attribute == "DiagnosticsMenu")
                    {
                        if (!Boolean.TryParse(attrValue, out DiagnosticsMenu))
                        {
                            HasPreSettings = false;
                            return true;
                        }
                    }
                    
                    if (attribute == "LogRequests")
                    {
                        if (!Boolean.TryParse(attrValue, out LogRequests))
                        {
                            HasPreSettings = false;
                            return true;
                        }
                    }
                    
                    // Matching the stamp is the only way success becomes true, and its position
                    // among the elements does not matter, except that an earlier parse failure
                    // stops the loop before it is reached.
                    if (attribute == "stamp")
                    {
                        if (attrValue == "0x740236")
                            success = true;
                    }

                }

            }
            catch (Exception ex){ 
                InitializationException = ex;
                HasPreSettings = false;
                return true;
            }
            finally
            {
                // Runs after every return inside the try and the catch, so HasPreSettings is
                // overwritten with success even where false was just assigned.
                IsInitialized = true;
                HasPreSettings = success;
            }
            return true;

        }

    }
}

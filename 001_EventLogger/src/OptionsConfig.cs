/*
 * Keeps the options the program runs with in CurrentOptions, filled by Add, and compares them with
 * the copy last saved as XML at OptionsFilePath. When no file exists, Check writes the current
 * set, logs it as a warning and reports a match. Otherwise it loads the saved set into LastOptions
 * and reports whether it matches. GetChangeReport then describes the differing values, and
 * SaveNewConfiguration overwrites the file and can log the new set. Options must be added before
 * Check, since both the first save and the comparison use whatever CurrentOptions holds at that
 * point.
 */
using System;
using System.IO; 
using System.Xml.Serialization ;
using System.Xml;


namespace EventLogger
{
    public class OptionsConfig
    {
       public OptionsColletion CurrentOptions;
       public OptionsColletion LastOptions;
       public string OptionsFilePath;
       public bool ThereWasNoConfiguration;
        public OptionsConfig(string pOptionFilePath)
        {
           
            CurrentOptions =new OptionsColletion ();
            LastOptions = new OptionsColletion();
            OptionsFilePath = pOptionFilePath;
        }

        /// <summary>
        /// With pDeleteAll, the saved file is deleted, so the next Check treats the run as having
        /// no configuration; File.Delete does not throw for a missing file.
        /// </summary>
        public OptionsConfig(string pOptionFilePath,bool pDeleteAll)
        {
           
            CurrentOptions = new OptionsColletion();
            LastOptions = new OptionsColletion();
            OptionsFilePath = pOptionFilePath;
            if (pDeleteAll) 
                ClearConfig();
        }
        public void ClearConfig()
        {
            File.Delete(OptionsFilePath);
        }
        public void Add(string pName,string pValue)
        {
            CurrentOptions.Add(new option(pName, pValue));
        }

        public void SaveOptions(OptionsColletion options, string file)
        {
	        XmlSerializer ser = new XmlSerializer(typeof(OptionsColletion));
	        // StreamWriter replaces any existing file rather than appending to it.
	        TextWriter writer = new StreamWriter(file);
	        ser.Serialize(writer, options);
	        writer.Close();
        }

        public void SaveNewConfiguration(bool LogIt)
        {
            SaveOptions(CurrentOptions, OptionsFilePath);
            if (LogIt)
                Log.WriteWarning(CurrentOptions.ToString(), Log.PanelEventCodes.ConfigChanged);
        }
        public OptionsColletion LoadOptions(string file)
        {


            // A missing file throws here, which is why Check tests for the file first.
            XmlSerializer ser = new XmlSerializer(typeof(OptionsColletion));
            using FileStream stream = new FileStream(file, FileMode.Open);
            // DTD processing is prohibited, so a file that contains a DTD fails to load with an
            // exception.
            XmlReader reader = new XmlTextReader(stream) { DtdProcessing = DtdProcessing.Prohibit };
            
            OptionsColletion resul = (OptionsColletion)ser.Deserialize(reader);
            stream.Close();
            return resul;
        }

            

        public  bool Check()
        {
            if (!File.Exists(OptionsFilePath))
                {
                    ThereWasNoConfiguration=true ;
                    // The first run returns true as a match; ThereWasNoConfiguration is how
                    // callers tell it apart from an unchanged configuration.
                    SaveOptions(CurrentOptions, OptionsFilePath);
                    Log.WriteWarning(CurrentOptions.ToString(), Log.PanelEventCodes.ConfigChanged);
                    return true;
                }
            else
            {
                LastOptions = LoadOptions(OptionsFilePath);

                // Options are compared by position, so both lists must keep the same order.
                // Current options beyond the stored count are not checked; a stored option with
                // no current one counts as a change.
                for (int i = 0; i < LastOptions.Count; i++)
                    if (i >= CurrentOptions.Count || (LastOptions[i].Name != CurrentOptions[i].Name) || (LastOptions[i].value != CurrentOptions[i].value))
                        return false;
                return true;

            }
          }

        /// <summary>
        /// Lists changed values by position, one per line, such as "Port: 80 =&gt; 8080". Renamed
        /// options, and stored options with no current one, are not reported.
        /// </summary>
        public string GetChangeReport()
        {
          // LastOptions is only filled by Check, so before Check has loaded a file the report is
          // empty.
          string result="" ;
                for (int i = 0; i < LastOptions.Count && i < CurrentOptions.Count; i++)
                    if ((LastOptions[i].value != CurrentOptions[i].value))
                        result += LastOptions[i].Name + ": " + LastOptions[i].value + " => " + CurrentOptions[i].value + Environment.NewLine ;
                return result ;

            }
    
    }
}

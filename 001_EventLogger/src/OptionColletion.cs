/*
 * A name/value option and an ordered list wrapper around it. Both are public and have
 * parameterless constructors, so XmlSerializer in OptionsConfig can write and read them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization ;
namespace EventLogger
{
    [Serializable]
    public class option
    {
        public string Name;
        public string value;
        public option() { }
        public option(string pName,string pValue)
        {
            Name = pName;
            value = pValue;
        }
       
    }

    [Serializable]
    public class OptionsColletion
    {
        public List<option> options;
        public void Add(option o)
        {
            options.Add(o);
        }

        public int Count { get { return options.Count; } }
        /// <summary>
        /// Indexes by position, which is how OptionsConfig pairs stored and current options.
        /// </summary>
        public option this[int index] { get { return options[index]; } }
            public OptionsColletion()
        {
            options = new List<option>();
        }
        /// <summary>
        /// Prints one "Name : value" line per option in insertion order; an empty collection gives
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            foreach (option o in options)
                result = result + o.Name + " : " + o.value + Environment.NewLine;
            return result;
        }


    }
}

/*
 * Shared helpers for reading a StringValue attribute from enum members, measuring the visible
 * height of a DataGridView, tagging WCF endpoints with a user agent, and exempting the scanner app
 * from loopback network isolation.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Windows.Forms;

namespace FENROREX.Fiskalizator.Common
{

    public class Utils
    {
        public static readonly string ScannerId = "52116FAB.GarveRelScanner_k60b5t08tsejw";

        [AttributeUsage(AttributeTargets.Field)]
        public class StringValue : Attribute
        {
            public string Value { get; }

            public StringValue(string value)
            {
                Value = value;
            }
        }

        /// <summary>
        /// Looks up the enum member by its name and returns the text of its first StringValue, or
        /// null when it has none.
        /// </summary>
        public static string GetStringValue(Enum value)
        {
            string output = null;
            Type type = value.GetType();

            FieldInfo fi = type.GetField(value.ToString());
            StringValue[] attrs = fi.GetCustomAttributes(typeof(StringValue), false) as StringValue[];
            if (attrs.Length > 0)
            {
                output = attrs[0].Value;
            }

            return output;
        }

        public static int GetDataGridViewHeight(DataGridView dataGridView)
        {
            // The header height, when headers are visible, plus the heights of the visible rows.
            int height
                = (dataGridView.ColumnHeadersVisible
                    ? dataGridView.ColumnHeadersHeight
                    : 0)
                  + dataGridView
                        .Rows
                        .OfType<DataGridViewRow>()
                        .Where(r => r.Visible)
                        .Sum(r => r.Height);
           
            return height;
        }

        public static void AddUserAgent(ServiceEndpoint endPoint)
        {
            // Returns early when a user agent behavior is already attached, so calling this before
            // every request does not stack duplicates.
            if (endPoint.Behaviors != null && endPoint.Behaviors.Count > 0)
            {
                foreach (var behavior in endPoint.Behaviors)
                {
                    if (behavior is AACE.HttpUserAgentEndpointBehavior)
                    {
                        //już dodane
                        return;
                    }
                }
            }

            // The agent text is a fixed label followed by the executing assembly version.
            AACE.HttpUserAgentEndpointBehavior userAgent = new AACE.HttpUserAgentEndpointBehavior("FENROREX-App:Printer " + Assembly.GetExecutingAssembly().GetName().Version?.ToString());
            endPoint.Behaviors.Add(userAgent);
        }

        public static void UnlockCommunicationWithUWPScanner()//BAND-5019 odblokowanie komunikacji z Windows Store ms-windows-store
        {

            // Runs the Windows checknetisolation tool to add a loopback exemption for the package
            // named by ScannerId, so that app can reach endpoints on this machine.
            // WindowsCommand.Run receives ValidateScannerUnlock along with the command.
            WindowsCommand.Run("checknetisolation loopbackexempt -a -n=" + Utils.ScannerId, new Command.Validate.ValidateScannerUnlock());
        }
    }
}

/*
 * Turns an exception and its chain of inner exceptions into one text for logs, innermost exception
 * first. Each exception contributes its message and stack trace. For a WebException, the server's
 * response body and the Data entries are appended, and if reading those fails, that error's
 * message is appended instead. Entries are separated by a blank line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;

namespace FENROREX.Fiskalizator.Common
{
    public static class ExceptionExtensions
    {
        public static string FullMessage(this Exception exception)
        {
            if (exception == null)
            {
                // Null input gives null, not an empty string.
                return null;
            }

            // Reads the whole response stream as UTF-8, so the body is consumed by this call.
            Func<WebException, string> webExceptionToStr = (web) =>
            {
                StringBuilder responseAndData = new StringBuilder();
                if (web.Response != null)
                    using (var response = new System.IO.StreamReader(web.Response.GetResponseStream(), Encoding.UTF8))
                    {
                        string responseText = response.ReadToEnd();
                        responseAndData.AppendLine("Response:");
                        responseAndData.AppendLine(responseText);
                    }

                if (web.Data != null)
                {
                    responseAndData.AppendLine("Data:");
                    foreach (var key in web.Data.Keys)
                    {
                        responseAndData.AppendLine("\t" + key.ToString() + ":" + web.Data[key].ToString());
                    }
                }

                return responseAndData.ToString();
            };

            Func<Exception, string> shortException = (e) =>
            {
                string exceptionData = String.Join(Environment.NewLine, new[] {
                                                                    String.IsNullOrEmpty(e.Message) ? String.Empty : e.Message, 
                                                                    String.IsNullOrEmpty(e.StackTrace) ? String.Empty : e.StackTrace });
                if (e is WebException)
                {
                    // A failure while reading the response or the data must not stop the rest of
                    // the message from being built.
                    try
                    {
                        exceptionData += webExceptionToStr(e as WebException);
                    }
                    catch (Exception ex)
                    {
                        exceptionData += ex.Message;
                    }
                }

                return exceptionData;
            };

            StringBuilder sb = new StringBuilder();
            // The loop pushes from the outermost exception to the innermost, so popping yields the
            // innermost first; for A wrapping B, B's text comes before A's.
            Stack<Exception> exceptionStack = new Stack<Exception>();

            for (var currentexc = exception; currentexc != null; currentexc = currentexc.InnerException)
            {
                exceptionStack.Push(currentexc);
            }

            while (exceptionStack.Any())
            {
                sb.Append(shortException(exceptionStack.Pop()));
                sb.AppendLine().AppendLine();
            }

            return sb.ToString();
        }
    }
}

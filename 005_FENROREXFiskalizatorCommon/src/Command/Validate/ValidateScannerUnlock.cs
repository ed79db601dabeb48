/*
 * Throws unless the text given to Validate contains OK in upper case, putting the whole text into
 * the exception message.
 */
using System;

namespace FENROREX.Fiskalizator.Common.Command.Validate
{
    public class ValidateScannerUnlock : IValidateCommand
    {
        public void Validate(string command)
        {
            if (!command.Contains("OK"))
            {
                throw new Exception("Can't unlock Scanner to local communication. Reason: " + command);
            }
        }
    }
}

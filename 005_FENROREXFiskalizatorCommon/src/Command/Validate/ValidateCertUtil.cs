/*
 * Throws when the text given to Validate contains FAILED in upper case; any other casing passes.
 */
using System;

namespace FENROREX.Fiskalizator.Common.Command.Validate
{
    class ValidateCertUtil : IValidateCommand
    {
        public void Validate(string command)
        {
            if (command.Contains("FAILED"))
            {
                throw new Exception("ERROR");
            }
        }
    }
}

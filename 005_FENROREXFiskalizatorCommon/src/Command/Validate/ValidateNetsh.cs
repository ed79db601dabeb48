/*
 * Throws when the text given to Validate contains failed in any casing, unlike ValidateCertUtil,
 * which needs upper case.
 */
using System;

namespace FENROREX.Fiskalizator.Common.Command.Validate
{
    public class ValidateNetsh : IValidateCommand
    {
        public void Validate(string command)
        {
            if (command.ToLower().Contains("FAILED".ToLower()))
            {
                throw new Exception("ERROR");
            }
        }
    }
}

/*
 * Contract for checking a command string; it returns no result value.
 */
namespace FENROREX.Fiskalizator.Common.Command.Validate
{
    public interface IValidateCommand
    {
        void Validate(string command);
    }
}

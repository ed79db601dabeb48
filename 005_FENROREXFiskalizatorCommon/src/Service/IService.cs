/*
 * Internal contract for a start/stop listener whose current state IsListening reports.
 */
namespace FENROREX.Fiskalizator.Common.Service
{
    internal interface IService
    {
        bool IsListening { get; }

        void Listen();

        void Stop();
    }
}

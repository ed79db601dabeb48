/*
 * Minimal WCF contract with one parameterless operation returning bool.
 */
using System.ServiceModel;

namespace FENROREX.Fiskalizator.Common
{
    [ServiceContract]
    public interface ITestService
    {
        [OperationContract]
        bool TestService();
    }
}

/*
 * Internal contract for types that return a copy of themselves through DeepCopy.
 */
using System.Xml.Serialization;

namespace FENROREX.Fiskalizator.Common
{
    interface IDeepCopyable<T>
    {
        T DeepCopy();
    }
}

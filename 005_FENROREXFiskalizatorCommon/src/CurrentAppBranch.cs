/*
 * Exposes a fixed application branch; the getter always returns FENROREX.
 */
namespace FENROREX.Fiskalizator.Common
{
    public class CurrentAppBranch
    {
        public static ApplicationBranch Branch
        {
            get
            {
                return ApplicationBranch.FENROREX;
            }
        }
    }
}

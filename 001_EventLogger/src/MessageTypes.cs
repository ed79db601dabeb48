/*
 * Maps the fixed integer message codes 0 to 4 to text names, prefixing the first three with
 * Log.ApplicationName.
 */
namespace EventLogger
{
  public static class MessageTypes
  {
    public static int Information { get { return 0; } }
    public static int Warning { get { return 1; } }
    public static int Error { get { return 2; } }
    public static int ConfigChanged { get { return 3; } }

    public static int OptionsChanged { get { return 4; } }

    public static string ToString(int value)
    {
      switch (value)
      {
        case 0:
          // With ApplicationName set to "Shop", 0 yields "Shop_information".
          return Log.ApplicationName + "_information";
        case 1:
          return Log.ApplicationName + "_warning";
        case 2:
          return Log.ApplicationName + "_error";
        case 3:
          return "configuration_changed";
        case 4:
          return "options_changed";
        // Any other value, such as 5 or -1, yields "unknown".
        default:
          return "unknown";
      }
    }
  }
}

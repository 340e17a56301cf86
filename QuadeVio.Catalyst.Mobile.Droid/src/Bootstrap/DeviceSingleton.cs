/*
 * Classifies one shared device description as tablet or phone, then answers screen-size and
 * PDF-rendering checks from it.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Bootstrap
{
  public class DeviceSingleton
  {
    static DeviceSingleton instance;

    public void Bootstrap(Model.DeviceInformation deviceInfo)
    {
      // Non-calling devices stay tablets; calling ones count as tablets only from 700 width up.
      deviceInfo.IsTablet = true;

      if (deviceInfo.MakeCalls)
      {
        deviceInfo.IsTablet = false;

        if (deviceInfo.WidthDpi >= 700)
        {
          deviceInfo.IsTablet = true;
        }
      }

      DeviceInfo = deviceInfo;
    }

    public static DeviceSingleton Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new DeviceSingleton();
        }

        return instance;
      }
    }

    /// <summary>
    /// Set by Bootstrap, which must run before the checks below read it.
    /// </summary>
    public Model.DeviceInformation DeviceInfo { get; set; }

    public bool CanUsePdfRenderer
    {
      get
      {
        return DeviceInfo.SDKVersion >= 21;
      }
    }

    public bool IsCompatibleDevice
    {
      get
      {
        if (DeviceInfo.IsTablet)
        {
          // Fails only when both sides are short, so 800 wide by 300 high still passes.
          if (DeviceInfo.WidthDpi < 800 && DeviceInfo.HeightDpi < 400)
          {
            return false;
          }
        }
        else
        {
          if (DeviceInfo.WidthDpi < 360 && DeviceInfo.HeightDpi < 500)
          {
            return false;
          }
        }

        return true;
      }
    }
  }
}

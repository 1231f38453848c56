/*
 * Holds one shared instance, built by the static initializer and reached through GetInstance,
 * carrying a selected payment and an order number with no locking.
 */
namespace ScreenRecorder.Classes {
  public sealed class DataBuriedPointSingleton {
    private static readonly DataBuriedPointSingleton singleInstance= new DataBuriedPointSingleton();

    private DataBuriedPointSingleton() { }
    public static DataBuriedPointSingleton GetInstance {
      get { return singleInstance; }
    }
    public string SelectedPayment { get; set; }
    public string OrderNumber { get; set; }
  }
}

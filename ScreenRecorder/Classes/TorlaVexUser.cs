/*
 * Defines a small user record and a login reply whose data property holds the user details; both
 * only carry values and have no logic.
 */
namespace ScreenRecorder.Classes {
  public class TorlaVexUser {
    public string fakeUserId { get; set; }
    public string realUserId { get; set; }
    public string accessToken { get; set; }
    public bool isVip { get; set; }
    public string timeExpire { get; set; }
  }
  /// <summary>
  /// Here statusCode and time are strings, while the product and payment replies use int and long
  /// for the same property names.
  /// </summary>
  public class TorlaVexLoginInfo {
    public bool succ { get; set; }
    public string statusCode { get; set; }
    public string msg { get; set; }
    public TorlaVexUserInfo data { get; set; }
    public string time { get; set; }
    /// <summary>
    /// User details returned on login. accessToken here and in TorlaVexUser are separate
    /// properties.
    /// </summary>
    public class TorlaVexUserInfo {
      /// <summary>
      /// Expiry appears both as the timeExpire string and the expirationTime int; nothing here
      /// links the two.
      /// </summary>
      public string timeExpire { get; set; }
      public string useNumber { get; set; }
      public string timeStart { get; set; }
      public bool overdue { get; set; }
      public int expirationTime { get; set; }
      public string mobile { get; set; }
      public bool isR { get; set; }
      public string accessToken { get; set; }
      public string isNewUser { get; set; }
      public string userId { get; set; }
      public bool isSync { get; set; }
      public string createDate { get; set; }
    }
  }
}

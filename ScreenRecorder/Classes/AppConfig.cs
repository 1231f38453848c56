/*
 * Groups the application's settings as plain settable properties with no logic. Language, paths,
 * version, hotkey data and video format are strings, and the on/off options are nullable bools
 * where null is a separate state from false.
 */
using ScreenRecorder.Classes;

namespace ScreenRecorder.Classes {
  public class AppConfig {
    public string language { get; set; }
    public string defaultPath { get; set; }
    public string appVersion { get; set; }
    public string hotKeyJson { get; set; }
    public string hotkeyJsonPauseResume { get; set; }
    public string hotkeyJsonScreenshots { get; set; }
    public string videoFormat { get; set; }
    public bool? isFirst { get; set; }
    public bool? recordCursor { get; set; }
    public bool? recordCountDown { get; set; }
    public bool? recordCursorClickAndScroll { get; set; }
    public bool? showFloatingWindow { get; set; }
    public bool? showSatisfactionSurveyWindow { get; set; }
    /// <summary>
    /// The window position is kept as text, so any numeric use has to parse it first.
    /// </summary>
    public string floatingWindowLeft { get; set; }
    public string floatingWindowTop { get; set; }
  }
}

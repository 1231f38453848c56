/*
 * Returns the text for a key from the application's last merged resource dictionary, or the key
 * itself when the lookup throws.
 */
using System;
using System.Windows;

namespace ScreenRecorder.Classes
{
  public static class LanguageHelper
  {
    public static string GetValue(string key)
    {
      try
      {
        // Only the last merged dictionary is searched, so earlier dictionaries are never consulted
        // here.
        var lib = Application.Current.Resources.MergedDictionaries[Application.Current.Resources.MergedDictionaries.Count - 1];
        return lib[key].ToString();
      }
      catch (Exception)
      {
        return key;
      }
    }
  }
}

/*
 * Describes the selectable interface languages. LanguageAttribute marks LanguageType fields with a
 * display name and a region code, and SettingService turns each marked field into a LanguageModel
 * and sorts the list through CompareTo.
 */
using System;
using System.Runtime.CompilerServices;

namespace ScreenRecorder.Classes
{
    /// <summary>
    /// 语言Model
    /// </summary>
    public class LanguageModel : IComparable<LanguageModel>
    {
        public int CompareTo(LanguageModel compareModel)
        {
            // Uses culture-aware string comparison, so the sort follows the current culture's
            // rules for the field names.
            return this.FieldName.CompareTo(compareModel.FieldName);
        }

        public int Val { get; set; } = -1;

        public string FieldName { get; set; } = String.Empty;

        public string DisplayName { get; set; } = String.Empty;

        public string RegionCode { get; set; } = String.Empty;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    class LanguageAttribute : Attribute
    {
        public string DisplayName { get; private set; }
        public string RegionCode { get; private set; }
        /// <summary>
        /// A field marked without arguments gets the zh-CN defaults.
        /// </summary>
        public LanguageAttribute(string displayName = "简体中文",
           string regionCode = "zh-CN",
            [CallerMemberName] string fieldName = null
            )

        {
            this.DisplayName = displayName;
            this.RegionCode = regionCode;
        }
    }
}
